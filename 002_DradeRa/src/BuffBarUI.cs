using System.Collections.Generic;
using UnityEngine;

public class BuffBarUI : MonoBehaviour
{
    [SerializeField] private BuffIconUI _iconPrefab;

    private readonly Dictionary<Buff, BuffIconUI> _icons = new Dictionary<Buff, BuffIconUI>();
    private BuffManager _buffManager;

    // Subscribes to the manager, so whatever is already active is shown and
    // further change events are handled.
    public void Bind(BuffManager buffManager)
    {
        // Rebinding first drops the old manager's subscriptions and icons, so icons are never
        // duplicated.
        Unbind();
        _buffManager = buffManager;
        if (_buffManager == null) return;
        _buffManager.OnBuffAdded += ShowIcon;
        _buffManager.OnBuffRemoved += HideIcon;
        // Events are subscribed before existing buffs are shown; the key check in ShowIcon keeps
        // the same buff from getting two icons.
        foreach (Buff buff in _buffManager.ActiveBuffs)
        {
            ShowIcon(buff);
        }
    }

    // Unsubscribes and clears; the bar can then be driven directly again.
    public void Unbind()
    {
        UnsubscribeBuffManager();
        ClearIcons();
    }

    // Instantiates one icon from the prefab, optionally pre-seeded: a status
    // sprite alone when no Buff is involved, or when a Buff is about to be
    // Bound. The caller may write its own icon/text later.
    public BuffIconUI AddIcon(Sprite icon, string text = null)
    {
        BuffIconUI instance = Instantiate(_iconPrefab, transform);
        instance.SetIcon(icon);
        instance.SetText(text);
        return instance;
    }

    // React to a newly activated buff: ignored when it has no status icon, is
    // already displayed, or no prefab is configured.
    private void ShowIcon(Buff buff)
    {
        // A buff without an icon never gets an entry, so its removal is ignored by HideIcon.
        if (buff.HudIcon == null || _icons.ContainsKey(buff) || _iconPrefab == null) return;
        BuffIconUI icon = AddIcon(buff.HudIcon);
        icon.Bind(buff);
        _icons.Add(buff, icon);
    }

    // React to a buff that left the aggregated state: removes its icon.
    private void HideIcon(Buff buff)
    {
        if (!_icons.TryGetValue(buff, out BuffIconUI icon)) return;
        _icons.Remove(buff);
        // The icon may already be destroyed with its parent, which Unity's null check catches.
        if (icon) Destroy(icon.gameObject);
    }

    // Destroys every currently displayed icon.
    private void ClearIcons()
    {
        foreach (BuffIconUI icon in _icons.Values)
        {
            if (icon) Destroy(icon.gameObject);
        }
        _icons.Clear();
    }

    // Drops the subscriptions without clearing icons.
    private void UnsubscribeBuffManager()
    {
        if (_buffManager == null) return;
        _buffManager.OnBuffAdded -= ShowIcon;
        _buffManager.OnBuffRemoved -= HideIcon;
        _buffManager = null;
    }

    private void OnDestroy()
    {
        UnsubscribeBuffManager();
    }
}
