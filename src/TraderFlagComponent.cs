using Common;
using System;
using System.Collections.Generic;
using GartaLin;
using UnityEngine;

public class TraderFlagComponent : MonoBehaviour
{
    public Sprite[] resourceSprites;
    public GameObject bigFlag;
    public GameObject smallFlag;
    
    private List<Resource.eType> typesRequare = new List<Resource.eType>()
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

    public void SetupFlag(Resource[] requare, Resource[] produce)
    {
        if (bigFlag == null || smallFlag == null || resourceSprites == null ||
            resourceSprites.Length != 3 || requare == null || produce == null ||
            requare.Length == 0 || produce.Length == 0)
        {
            return;
        }

        switch (requare.Length)
        {
            case 1:

                smallFlag.SetActive(true);
                SpriteRenderer spriteRequare1 = smallFlag.transform.Find("requare_0").GetComponent<SpriteRenderer>();
                SpriteRenderer spriteProduce1 = smallFlag.transform.Find("produce_0").GetComponent<SpriteRenderer>();

                spriteRequare1.sprite = resourceSprites[typesRequare.IndexOf(requare[0].Type)];
                spriteProduce1.sprite = resourceSprites[typesRequare.IndexOf(produce[0].Type)];
                break;
            case 2:

                bigFlag.SetActive(true);
                SpriteRenderer spriteRequare2 = bigFlag.transform.Find("requare_0").GetComponent<SpriteRenderer>();
                SpriteRenderer spriteRequare3 = bigFlag.transform.Find("requare_1").GetComponent<SpriteRenderer>();
                SpriteRenderer spriteProduce2 = bigFlag.transform.Find("produce_0").GetComponent<SpriteRenderer>();

                spriteRequare2.sprite = resourceSprites[typesRequare.IndexOf(requare[0].Type)];
                spriteRequare3.sprite = resourceSprites[typesRequare.IndexOf(requare[1].Type)];
                spriteProduce2.sprite = resourceSprites[typesRequare.IndexOf(produce[0].Type)];
                break;
            default:
                bigFlag.SetActive(false);
                smallFlag.SetActive(false);
                break;
        }
    }
}
