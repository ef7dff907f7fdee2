using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// The camera effect NightEntity adds and fades: the picture is drawn through a material made
    /// from shader whose _Brightness follows brightness (1 is day, lower is darker).
    /// </summary>
    public class NightEffect : MonoBehaviour
    {
        public Shader shader;
        public float brightness = 1f;

        private Material material;

        public void LateUpdate()
        {
            if (material == null && shader != null)
            {
                material = new Material(shader);
            }

            if (material != null)
            {
                material.SetFloat("_Brightness", brightness);
            }
        }
    }
}
