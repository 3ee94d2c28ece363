// Stand-in for Unity UI (UnityEngine.UI Image and Slider) and TextMesh Pro (TMPro): they keep the
// values the game sets; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public Sprite sprite;
        public Color color = Color.white;
        public Type type;
        public bool preserveAspect;
        [SerializeField] private float m_FillAmount = 1f;

        /// <summary>
        /// Clamped to 0..1 as in Unity, so NaN stays NaN.
        /// </summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = value < 0 ? 0 : (value > 1 ? 1 : value);
        }
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1f;
        [SerializeField] private float m_Value;

        public float value
        {
            get => m_Value;
            set => m_Value = value < minValue ? minValue : (value > maxValue ? maxValue : value);
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }

    public class TMP_Dropdown : Behaviour
    {
        [SerializeField] private int m_Value;

        public int value
        {
            get => m_Value;
            set => m_Value = value;
        }
    }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Placeholder: Actor.cs imports this namespace and uses none of its types.
    /// </summary>
    public class VisualElement
    {
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Placeholder: LevelGenerator.cs imports this namespace and uses none of its members.
    /// </summary>
    public static class Assert
    {
    }
}
