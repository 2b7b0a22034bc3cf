// Stand-ins for two UI packages (not the packages), plain components with the members the project reads:
// Modern UI Pack's SwitchManager (isOn, its button switches it) and True Shadow's TrueShadow (Color, Inset).
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.ModernUIPack
{
    public class SwitchManager : MonoBehaviour
    {
        public bool isOn = true;
        public Button switchButton;

        void Start()
        {
            if (switchButton == null) switchButton = GetComponent<Button>();
            if (switchButton != null) switchButton.onClick.AddListener(AnimateSwitch);
        }

        public void AnimateSwitch() => isOn = !isOn;
    }
}

namespace LeTai.TrueShadow
{
    public class TrueShadow : MonoBehaviour
    {
        [SerializeField] Color color = new Color(0, 0, 0, 0.35f);
        [SerializeField] bool inset;
        public Color Color { get => color; set => color = value; }
        public bool Inset { get => inset; set => inset = value; }
    }
}
