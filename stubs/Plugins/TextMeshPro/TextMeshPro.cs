// Stand-in for TextMeshPro: TMPro.TextMeshPro (holds its text; no drawing).
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text;
    }
}
