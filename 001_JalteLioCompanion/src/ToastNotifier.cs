using JalteLio.Companion.Notifications;

namespace JalteLio.Companion;

/// <summary>
/// Shows each notification as a small toast window in the corner of the screen, built with Windows
/// Forms only. Every button carries the toast arguments (ToastArgumentKeys) back: the action button
/// raises Activated with them, the dismiss button and the close box report a user dismissal, and a
/// toast left alone closes itself and reports a time-out.
/// </summary>
internal sealed class ToastNotifier : INotifier, IDisposable
{
    private readonly int _seconds;
    private readonly List<Form> _open = [];

    public ToastNotifier(int seconds)
    {
        _seconds = seconds;
    }

    public event Action<Notification, string>? Dismissed;

    /// <summary>A toast's action button was clicked; carries that toast's arguments.</summary>
    public event Action<IReadOnlyDictionary<string, string>>? Activated;

    public IReadOnlyList<Form> OpenToasts => _open;

    public void Show(Notification notification)
    {
        var toast = new Form
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow,
            ShowInTaskbar = false,
            TopMost = true,
            StartPosition = FormStartPosition.Manual,
            Size = new Size(360, 150),
            Text = notification.Title,
        };
        var area = Screen.PrimaryScreen.WorkingArea;
        toast.Location = new Point(area.Right - toast.Width - 12, area.Bottom - toast.Height - 12 - 160 * _open.Count);
        var body = new Label { Text = notification.Body, Location = new Point(12, 10), Size = new Size(330, 60) };
        var action = Button(notification, notification.Action, notification.Action == NotificationActions.TRAIN ? "Train" : "Open", 12);
        var dismiss = Button(notification, NotificationActions.DISMISS, "Dismiss", 120);
        toast.Controls.AddRange([body, action, dismiss]);

        // The toast's Tag holds the reason its closing reports; null reports nothing.
        toast.Tag = DismissReasons.USER_CANCELED;
        var timer = new System.Windows.Forms.Timer { Interval = Math.Max(1, _seconds) * 1000 };
        timer.Tick += (_, _) =>
        {
            toast.Tag = DismissReasons.TIMED_OUT;
            toast.Close();
        };
        action.Click += (_, _) =>
        {
            toast.Tag = null;
            toast.Close();
            Activated?.Invoke((IReadOnlyDictionary<string, string>)action.Tag);
        };
        dismiss.Click += (_, _) => toast.Close();
        toast.FormClosed += (_, _) =>
        {
            timer.Dispose();
            _open.Remove(toast);
            if (toast.Tag is string reason)
                Dismissed?.Invoke(notification, reason);
        };
        _open.Add(toast);
        toast.Show();
        timer.Start();
    }

    private static Button Button(Notification notification, string action, string text, int left) => new()
    {
        Text = text,
        Location = new Point(left, 80),
        Size = new Size(100, 28),
        Tag = new Dictionary<string, string>
        {
            [ToastArgumentKeys.NOTIFICATION_ID] = notification.Id,
            [ToastArgumentKeys.ACTION] = action,
            [ToastArgumentKeys.FIRING_ID] = notification.FiringId,
        },
    };

    /// <summary>Toasts still open when the companion quits are reported as hidden by the application.</summary>
    public void Dispose()
    {
        foreach (var toast in _open.ToList())
        {
            toast.Tag = DismissReasons.APPLICATION_HIDDEN;
            toast.Close();
        }
    }
}
