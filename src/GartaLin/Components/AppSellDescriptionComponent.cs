/*
 * Fills feature labels from one localized string split on newlines: blank or whitespace-only lines
 * are dropped, and elements with no line left are hidden. With "a\n \nb" and three elements, the
 * third is hidden.
 */
using System.Linq;
using Shop.Service;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace GartaLin.Components
{
    public class AppSellDescriptionComponent : MonoBehaviour
    {
        public GameObject[] Elements;
        // Use this for initialization
        void Start()
        {
            var locString = TR._("ui.purchase.features");
            var splittedLoc = locString.Split('\n').Select(x => x.Trim()).Where(x => !string.IsNullOrEmpty(x)).ToArray();

            for (int i = 0; i < Elements.Length; i++)
            {
                if (i < splittedLoc.Length)
                {
                    // Each element needs a Text component in itself or a child.
                    Elements[i].GetComponentInChildren<Text>().text = splittedLoc[i];
                }
                else
                {
                    Elements[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
