/*
 * Fills child slots with resource costs. With the default worker type, resources map one-to-one
 * onto slots. With any other type, slot 0 shows the worker requirement and the costs shift one
 * slot right. With checkResources, a cost turns red when the stock is below it or when it is
 * negative. The managers are resolved lazily from the kernel container.
 */
using GartaLin.Classes;
using GartaLin.Services;
using UnityEngine;
using uFrame.Kernel;

namespace GartaLin.Components
{
    public class UIHintResources : MonoBehaviour
    {
        UIHintResourceSlot[] slots;
        private ResourceManager _resourceManager;
        private WorkerManager _workerManager;
        /// <summary>
        /// The default text color is reapplied to every shown slot before any red marking, because
        /// slots are reused across Setup calls.
        /// </summary>
        readonly Color textColor = new Color(36/255f, 9/255f, 1/255f, 255f);

        public ResourceManager resourceManager
        {
            get
            {
                // Resolves on first access only; a value assigned through the setter is used
                // instead.
                if (_resourceManager == null)
                    _resourceManager = uFrameKernel.Container.Resolve<ResourceManager>();
                return _resourceManager;
            }
            set { _resourceManager = value; }
        }

        public WorkerManager workerManager
        {
            get
            {
                if (_workerManager == null)
                    _workerManager = uFrameKernel.Container.Resolve<WorkerManager>();
                return _workerManager;
            }
            set { _workerManager = value; }
        }

        public void Awake()
        {
            // Only active children are collected, and hierarchy order decides which slot shows
            // which entry.
            slots = GetComponentsInChildren<UIHintResourceSlot>();
        }

        /// <summary>
        /// Shows a need of one worker of the given type. The count turns red if none is available,
        /// and with click it then shows -1 and calls MarkBuilding. If a worker is available, click
        /// hides the slot.
        /// </summary>
        void BrotherHandler(UIHintResourceSlot slot, WorkerEntity.eWorkerType workerType, bool click)
        {
            slot.gameObject.SetActive(true);
            slot.SetText("1");
            // The icon path comes from the lowercased enum name, for example WORKER gives
            // "Icons/SimpleResources/worker".
            slot.SetIcon("Icons/SimpleResources/" + workerType.ToString().ToLower());
            slot.SetTextColor(textColor);

            if (!workerManager.IsHaveWorker(workerType))
            {
                slot.SetTextColor(Color.red);
                if (click)
                {
                    slot.SetText("-1");
                    MarkBuilding(workerType);
                }
            }
            else
            {
                if (click)
                    slot.gameObject.SetActive(false);
            }
        }

          void MarkBuilding(WorkerEntity.eWorkerType workerType)
        {
            var buildings = FindObjectsOfType<LivingBuilding>();
            foreach (var livingBuilding in buildings)
            {
                
            }
        }


        public void Setup(Resource[] resources, bool checkResources = false,
            WorkerEntity.eWorkerType workerType = WorkerEntity.eWorkerType.WORKER, bool click = false)
        {
            // WORKER is the default and means no worker slot is shown.
            if (workerType == WorkerEntity.eWorkerType.WORKER)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    // With 4 slots and 2 resources, slots 0 and 1 are filled and slots 2 and 3 are
                    // hidden. Resources beyond the slot count are dropped.
                    if (i < resources.Length)
                    {
                        slots[i].gameObject.SetActive(true);
                        slots[i].SetText("" + resources[i].Count);
                        slots[i].SetIcon("Icons/SimpleResources/" + resources[i].Type.ToString().ToLower());
                        slots[i].SetTextColor(textColor);

                        if (checkResources)
                        {
                            // Red marks a cost the current stock cannot cover (stock 3, cost 5) or
                            // a negative count.
                            if (resourceManager.GetCount(resources[i].Type) < resources[i].Count ||
                                resources[i].Count < 0)
                            {
                                slots[i].SetTextColor(Color.red);
                            }
                        }
                    }
                    else
                        slots[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Assumes at least one slot exists, because slots[0] is indexed without a check.
                BrotherHandler(slots[0], workerType, click);

                for (int i = 1; i < slots.Length; i++)
                {
                    // Offset by one: with 4 slots and 2 resources, slot 0 is the worker, slots 1
                    // and 2 show resources 0 and 1, and slot 3 is hidden.
                    if (i < resources.Length + 1)
                    {
                        slots[i].gameObject.SetActive(true);
                        slots[i].SetText("" + resources[i - 1].Count);
                        slots[i].SetIcon("Icons/SimpleResources/" + resources[i - 1].Type.ToString().ToLower());
                        slots[i].SetTextColor(textColor);

                        if (checkResources)
                        {
                            if (resourceManager.GetCount(resources[i - 1].Type) < resources[i - 1].Count ||
                                resources[i - 1].Count < 0) 
                            {
                                slots[i].SetTextColor(Color.red);
                            }
                        }
                    }
                    else
                        slots[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
