using GartaLin.Classes;
using UnityEngine;
using UniRx;
using uFrame.Kernel;
using Cheddar.Dot;

namespace GartaLin.Services
{
    public class ShowFloatResources
    {
        public Resource[] resources;
        public Vector3 position;
        public string prefix = string.Empty;
        public Color color = new Color(1.0f, 1.0f, 0.4862745f, 1.0f);
    }

    public class ShowFloatText
    {
        public Vector3 position;
        public string text;
    }
}
