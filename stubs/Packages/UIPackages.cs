// Stand-ins for two UI packages (not the packages), plain components with the members the project reads:
// Modern UI Pack's SwitchManager (isOn) and True Shadow's TrueShadow (Color, Inset).
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class SwitchManager : MonoBehaviour
    {
        public bool isOn = true;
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
