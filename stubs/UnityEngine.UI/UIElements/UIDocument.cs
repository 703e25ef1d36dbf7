// Stand-in for Unity's UnityEngine.UIElements.UIDocument and PanelSettings: a component that
// owns a panel and its root element; its Update runs the panel's scheduled actions.
namespace UnityEngine.UIElements
{
    public class PanelSettings : ScriptableObject
    {
        public float sortingOrder { get; set; }
    }

    public class UIDocument : MonoBehaviour
    {
        [SerializeField] PanelSettings m_PanelSettings;
        Panel m_Panel;

        public PanelSettings panelSettings { get => m_PanelSettings; set => m_PanelSettings = value; }

        // Documents with a higher order are drawn over (and picked before) those with a lower one.
        public float sortingOrder { get; set; }

        public Panel panel => m_Panel ??= new Panel();

        public VisualElement rootVisualElement => panel.visualTree;

        void Update() => m_Panel?.Update();
    }
}
