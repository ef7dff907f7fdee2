/*
 * Messages for HintService: ShowHintCmd fills the shared hint panel for a target, with flags that
 * hide sections and override fields that replace the target's own text or resources when set, and
 * HideHintCmd fades the panel out.
 */
using GartaLin.Classes;
using GartaLin.Components;
using GartaLin.Interfaces;
using UniRx;
using uFrame.IOC;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    public class ShowHintCmd
    {
        public IHintable target;

        public bool showHeader = true;
        public bool showDescription = true;
        public bool showRequire = true;
        public bool showProduce = true;
        public bool showWillProduce = true;
        public bool showStack = true;

        public string overrideHeader;
        public string overrideDescription;
        public string overrideRequireString;
        public Resource[] overrideRequire;
        /// <summary>
        /// Applied only when overrideRequire is non-null; otherwise the target's worker type is
        /// used.
        /// </summary>
        public WorkerEntity.eWorkerType workerType;

        public string overrideProduceString;
        public Resource[] overrideProduce;

        public string overrideWillProduceString;
        public Resource[] overrideWillProduce;

        public string overrideStackString;
        public Resource[] overrideStack;

        /// <summary>
        /// The default header color is a dark gray, 50 of 255 in each channel.
        /// </summary>
        public Color headerColor = new Color(50.0f / 255.0f, 50.0f / 255.0f, 50.0f / 255.0f);

        public bool click;
    }
    public class HideHintCmd
    {
        public IHintable target;
    }
}
