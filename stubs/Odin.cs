// Stand-in for Odin Inspector's attributes: marks the methods that the inspector shows as buttons.
namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small, Medium, Large, Gigantic }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class ButtonAttribute : System.Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
    }
}
