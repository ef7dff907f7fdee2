// Stand-in for the Standard Assets image effect UnityStandardAssets.ImageEffects.Blur: a component with only `enabled`; it draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
