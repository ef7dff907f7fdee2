/*
 * Shows a trader's exchange on a flag: one required resource uses the small flag and two use the
 * big one, each with a produce icon. Awake hides both flags, then SetupFlag activates and fills
 * the matching flag.
 */
using Common;
using System;
using System.Collections.Generic;
using GartaLin;
using UnityEngine;

public class TraderFlagComponent : MonoBehaviour
{
    /// <summary>
    /// The sprites are matched by index to spriteTypes: 0 is FOOD, 1 is MATERIALS and 2 is GOLD.
    /// SetupFlag requires exactly 3.
    /// </summary>
    public Sprite[] resourceSprites;
    public GameObject bigFlag;
    public GameObject smallFlag;
    
    private List<Resource.eType> spriteTypes = new List<Resource.eType>()
    {
        Resource.eType.FOOD,
        Resource.eType.MATERIALS,
        Resource.eType.GOLD
    };

    public void Awake()
    {
        bigFlag.SetActive(false);
        smallFlag.SetActive(false);
    }

    public void SetupFlag(Resource[] require, Resource[] produce)
    {
        // Any missing reference, wrong sprite count or empty resource list leaves the flags as
        // they are.
        if (bigFlag == null || smallFlag == null || resourceSprites == null ||
            resourceSprites.Length != 3 || require == null || produce == null ||
            require.Length == 0 || produce.Length == 0)
        {
            return;
        }

        switch (require.Length)
        {
            case 1:

                smallFlag.SetActive(true);
                // Child objects are found by their exact names as written.
                SpriteRenderer smallRequire = smallFlag.transform.Find("requare_0").GetComponent<SpriteRenderer>();
                SpriteRenderer smallProduce = smallFlag.transform.Find("produce_0").GetComponent<SpriteRenderer>();

                // For example, requiring GOLD and producing FOOD picks sprites 2 and 0. Each type
                // must be one of the three listed, and only produce[0] is shown.
                smallRequire.sprite = resourceSprites[spriteTypes.IndexOf(require[0].Type)];
                smallProduce.sprite = resourceSprites[spriteTypes.IndexOf(produce[0].Type)];
                break;
            case 2:

                bigFlag.SetActive(true);
                SpriteRenderer bigRequire0 = bigFlag.transform.Find("requare_0").GetComponent<SpriteRenderer>();
                SpriteRenderer bigRequire1 = bigFlag.transform.Find("requare_1").GetComponent<SpriteRenderer>();
                SpriteRenderer bigProduce = bigFlag.transform.Find("produce_0").GetComponent<SpriteRenderer>();

                bigRequire0.sprite = resourceSprites[spriteTypes.IndexOf(require[0].Type)];
                bigRequire1.sprite = resourceSprites[spriteTypes.IndexOf(require[1].Type)];
                bigProduce.sprite = resourceSprites[spriteTypes.IndexOf(produce[0].Type)];
                break;
            // Three or more required resources hide both flags.
            default:
                bigFlag.SetActive(false);
                smallFlag.SetActive(false);
                break;
        }
    }
}
