/*
 * A repairable fire that can be worked on only when no Well-tagged object exists or the well's
 * repair level is above zero. Otherwise the click highlights the well and shows a red hint that
 * requires the well.
 */
using UnityEngine;
using UniRx;
using GartaLin.Services;
using GartaLin.Interfaces;

namespace GartaLin.Classes 
{
    public class FireEntity : ResourceRepairable
    {
        public FireEntity()
        {
        }

        public override void OnInputDown()
        {
            // When no work is available, the click does nothing at all.
            if (IsWorkAvailable())
            {
                GameObject well = GameObject.FindGameObjectWithTag("Well");
                // Finding no well counts as allowed and falls through to the normal repair
                // handling.
                if (well == null || well.GetComponent<ResourceRepairable>().level > 0)
                {
                    base.OnInputDown();
                    return;
                }

                if (well != null)
                {
                    // Draws attention to the well with a highlight message and a small scale
                    // punch.
                    well.SendMessage("PunchHighlight", SendMessageOptions.DontRequireReceiver);
                    iTween.PunchScale(well, iTween.Hash("amount", Vector3.one * .1f));
                }

                // The hint shows only its header text and colour, with require, description and
                // produce sections turned off.
                Publish(new ShowHintCmd
                {
                    target = GetComponent<IHintable>(),
                    overrideHeader = TR._("hint.default.requirewell"),
                    workerType = GetComponent<ITaskTarget>().GetWorkerType(),
                    showRequire = false,
                    showDescription = false,
                    showProduce = false,
                    click = true,
                    showWillProduce = false,
                    headerColor = new Color(0.7372549f, 0.04313726f, 0.04313726f)
                });
            }
        }
    }
}
