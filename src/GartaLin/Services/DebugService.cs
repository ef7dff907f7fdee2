/*
 * Debug and guide-authoring tools. Each task created raises clickCount and each cancel lowers it;
 * in the editor, Update shows that count with the level play time. Also only in the editor, the
 * position of each created task target is recorded, the entry is dropped on cancel, and on a
 * three-star win the positions are written to a file. GuideWizard steps through a position list,
 * showing a task marker on the nearest map entity for each, and runs _PrepareRectangles to draw
 * highlight boxes and save a screenshot. isGuideEditor, set by the wizard, stops wins from
 * overwriting recordings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GartaLin.Classes;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.IO;
using UniRx;
using Cheddar.Dot;
using GartaLin.Utils;
using uFrame.Kernel;

namespace GartaLin.Services
{
    public partial class DebugService : SystemServiceMonoBehavior
    {
        public GameObject guideEditor;
        public GameObject guideRect;
        public static bool openmap;
        public static bool maxalways = false;
        public static bool ignorepath;

        /// <summary>
        /// Net count of tasks: created minus cancelled, so it can fall back after cancels.
        /// </summary>
        public int clickCount = 0;
        /// <summary>
        /// Gates how often Update rebuilds the status line; the text is only refreshed when Tick()
        /// returns true.
        /// </summary>
        private Timer timer = new Timer(1.0f, -1);
        public Text statusText;

        private bool isEditorCoroutineStarted = false;
        /// <summary>
        /// Set once GuideWizard starts; while true, OnLevelWin skips writing the recording.
        /// </summary>
        private bool isGuideEditor = false;
        /// <summary>
        /// Numbers the screenshots taken in one session so each guide image gets its own file name.
        /// </summary>
        private int currentGuide = 0;

        /// <summary>
        /// Parallel lists: the entry at index i in taskRecords is the task whose target position
        /// sits at index i in posRecords, so both must be added to and removed from together.
        /// </summary>
        private List<ITaskTarget> taskRecords = new List<ITaskTarget>();
        private List<Vector3> posRecords = new List<Vector3>();

        public override void Setup()
        {
            base.Setup();

            // These counters run in every build, while the status text that shows them is only
            // kept in the editor.
            OnEvent<EventTaskCreated>().Subscribe(x =>
            {
                clickCount++;
            });

            OnEvent<EventTaskCancelled>().Subscribe(x =>
            {
                clickCount--;
            });

            if (!Application.isEditor && statusText != null)
            {
                statusText.gameObject.SetActive(false);
            }

            // Recording handlers are added only when running in the editor, so builds keep no
            // position history.
            if (Application.isEditor)
            {
                OnEvent<EventTaskCreated>().Subscribe(x =>
                {
                    OnTaskCreated(x.target);
                });

                OnEvent<EventTaskCancelled>().Subscribe(x =>
                {
                    OnTaskCancelled(x.target);
                });

                OnEvent<LevelGameWin3Stars>().Subscribe(x =>
                {
                    OnLevelWin();
                });

                OnEvent<OnSpellStartedEvent>().Subscribe(x =>
                {
                    OnSpellStartedEvent(x.spellType);
                });
            }
        }

        private void OnSpellStartedEvent(eSpellType spellType)
        {

        }

        private void OnLevelWin()
        {
            // Wins during the guide wizard would otherwise replace the recording being replayed.
            if (!isGuideEditor)
            {
                int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;
                // Writes all recorded positions, in creation order, to ../Rec/<level>.txt (level 4
                // gives 4.txt), converted to Vector3Serializable.
                BinarySerializer.Serialize(PathUtils.GetPath("../Rec/" + currentLevel + ".txt"), posRecords.Select(Vector3Serializable.FromVector3).ToArray());
            }
        }

        private void OnTaskCancelled(ITaskTarget target)
        {
            // LastIndexOf removes the most recent record for a target, so a target tasked twice
            // and cancelled once keeps its first entry; an unknown target leaves both lists
            // unchanged.
            int index = taskRecords.LastIndexOf(target);
            if (index > -1)
            {
                taskRecords.RemoveAt(index);
                posRecords.RemoveAt(index);
            }
        }

        private void OnTaskCreated(ITaskTarget target)
        {
            taskRecords.Add(target);
            // The position is taken at creation time, not when the task finishes.
            posRecords.Add(target.GetGameObject().transform.position);
        }

        public void Update()
        {
            // Runs only in the editor, only when the timer ticks and only if a status Text is
            // assigned.
            if (Application.isEditor && timer.Tick() && statusText != null)
            {
                string text = string.Format("click: {0} time: {1}", clickCount, uFrameKernel.Container.Resolve<LevelTimeService>().GetFullTimePlay());
                // Assigns only on change, which avoids marking the UI text dirty every tick.
                if (statusText.text != text)
                {
                    statusText.text = text;
                }
            }
        }

        private ResourceMapEntity GetEntityByPosition(Vector3 position)
        {
            // Picks the ResourceMapEntity nearest to the position by x and y only
            // (Vector2.Distance drops z); First() throws if no such entity exists in the scene.
            ResourceMapEntity[] entities = FindObjectsOfType<ResourceMapEntity>();
            return entities
                .OrderBy(x => Vector2.Distance(x.transform.position, position))
                .First();
        }

        public void HideUIElement(string elem)
        {
            HideUIElement(GameObject.Find(elem));
        }

        /// <summary>
        /// Hides by setting CanvasGroup alpha to 0, adding the group if missing; the object stays
        /// active and its other CanvasGroup settings are untouched. A null element, such as a name
        /// GameObject.Find did not match, does nothing.
        /// </summary>
        public void HideUIElement(GameObject element)
        {
            //find element and hide it
            if (element != null)
            {
                CanvasGroup canvasGroup = element.GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                {
                    canvasGroup = element.AddComponent<CanvasGroup>();
                }

                canvasGroup.alpha = 0.0f;
            }
        }

        public IEnumerator GuideWizard(Vector3[] records)
        {
            isGuideEditor = true;

            var taskMarkers = uFrameKernel.Container.Resolve<TaskMarkerService>();
            var inputService = uFrameKernel.Container.Resolve<InputService>();

            // Pushes its own input frame so the wizard's clicks and keys are read in a separate
            // input layer.
            inputService.Push("guidewizard");

            //hide ui elements
            HideUIElement("level-time-panel");
            HideUIElement("goals-panel");
            HideUIElement("resource-manager");
            HideUIElement("ui-spell-panel");
            HideUIElement("ui-menu-button-container");
            HideUIElement("guide-help");
            HideUIElement("simple-bar-service");
            HideUIElement("timebar-service");
            HideUIElement("ui-hint");

            statusText.enabled = false;

            uFrameKernel.Container.Resolve<LevelRuleController>().enabled = false;

            // Entities whose markers this wizard has shown and not yet completed; clicks may only
            // re-show markers on these.
            List<ResourceMapEntity> currentObjects = new List<ResourceMapEntity>();

            int idx = -1;
            // Runs one pass per frame for as long as the coroutine is running.
            while (true)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    GameObject clickedObject = inputService.GetObjectUnderMouse();
                    if (clickedObject != null)
                    {
                        ResourceMapEntity entity = clickedObject.GetComponent<ResourceMapEntity>();
                        if (entity != null)
                        {
                            // Clicking an entity toggles its marker: a shown marker is hidden, and
                            // a hidden one is shown again only if the entity is in currentObjects.
                            if (taskMarkers.HaveMarker(entity))
                            {
                                Publish(new HideTaskMarkerCmd { target = entity });
                            }
                            else if (currentObjects.IndexOf(entity) > -1)
                            {
                                Publish(new ShowTaskMarkerCmd { target = entity });
                            }
                        }
                    }
                }

                // Right arrow advances one step; idx stays in -1..records.Length. With 3 records,
                // idx goes -1, 0, 1, 2 showing markers for records 0 to 2, then 3 shows nothing,
                // and a further press would reach 4 and be clamped back to 3.
                if (Input.GetKeyDown(KeyCode.RightArrow))
                {
                    idx++;
                    if (idx < records.Length && idx > -1)
                    {
                        ResourceMapEntity entity = GetEntityByPosition(records[idx]);
                        Publish(new ShowTaskMarkerCmd { target = entity, isNormal = true });
                        currentObjects.Add(entity);
                    }

                    if (idx > records.Length)
                    {
                        idx = records.Length;
                    }
                }

                // Left arrow hides the marker for the current step, if idx is a valid record
                // index, then steps back, stopping at -1.
                if (Input.GetKeyDown(KeyCode.LeftArrow))
                {
                    if (idx < records.Length && idx > -1)
                    {
                        ResourceMapEntity entity = GetEntityByPosition(records[idx]);
                        Publish(new HideTaskMarkerCmd { target = entity });
                        currentObjects.Remove(entity);
                    }

                    idx--;
                    if (idx < -1)
                    {
                        idx = -1;
                    }
                }

                // Return finishes a guide step: draw rectangles and save the screenshot first,
                // then complete every shown task so the next step starts from the new state.
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    // Yielding a started coroutine suspends the wizard until _PrepareRectangles
                    // ends.
                    yield return StartCoroutine(_PrepareRectangles());

                    for (int i = 0; i < currentObjects.Count; i++)
                    {
                        Publish(new HideTaskMarkerCmd { target = currentObjects[i] });
                        currentObjects[i].SimulateTaskComplete();
                    }

                    currentObjects.Clear();
                }

                yield return null;
            }
        }

        public IEnumerator _PrepareRectangles()
        {
            // Waits a frame because the Return press that started this is still "down" in the
            // current frame and would end the loop below at once.
            yield return null;

            uFrameKernel.Container.Resolve<InputService>().Push("guide-editor");

            guideEditor.SetActive(true);

            List<GameObject> rectangles = new List<GameObject>();

            // Each frame until Return: left drag draws a new rectangle, right click deletes one.
            while (!Input.GetKeyDown(KeyCode.Return))
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // Clones the template into the same parent, so new rectangles share its
                    // canvas.
                    GameObject newRect = Instantiate(guideRect, guideRect.transform.parent);

                    newRect.SetActive(true);

                    RectTransform rect = newRect.GetComponent<RectTransform>();

                    Vector3 startInput = Input.mousePosition;

                    // While the button is held the rectangle follows the drag, yielding each frame
                    // so the mouse position updates.
                    while (Input.GetMouseButton(0))
                    {
                        Vector3 startPosition = Camera.main.ScreenToWorldPoint(startInput);
                        Vector3 currentInput = Input.mousePosition;
                        Vector3 currentPosition = Camera.main.ScreenToWorldPoint(currentInput);

                        // The corner placed at rect.position is the left-most x and top-most y of
                        // the two drag points in world space.
                        float left = Mathf.Min(startPosition.x, currentPosition.x);
                        float top = Mathf.Max(startPosition.y, currentPosition.y);

                        // Size comes from the screen-pixel delta: dragging from (100, 300) to
                        // (250, 200) gives width 150 and height 100.
                        float width = Mathf.Abs(startInput.x - currentInput.x);
                        float height = Mathf.Abs(startInput.y - currentInput.y);

                        rect.position = new Vector3(left, top, rect.position.z);

                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

                        yield return null;
                    }

                    rectangles.Add(newRect);
                }

                // Right click deletes only the first rectangle whose world-space bounds strictly
                // contain the mouse point; break stops after that one.
                if (Input.GetMouseButtonDown(1))
                {
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        RectTransform rectTransform = rectangles[i].GetComponent<RectTransform>();

                        Vector3[] world = new Vector3[4];
                        rectTransform.GetWorldCorners(world);

                        float xMin = world.Select(corner => corner.x).Min();
                        float yMin = world.Select(corner => corner.y).Min();
                        float xMax = world.Select(corner => corner.x).Max();
                        float yMax = world.Select(corner => corner.y).Max();

                        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        if (mousePos.x > xMin && mousePos.x < xMax)
                        {
                            if (mousePos.y > yMin && mousePos.y < yMax)
                            {
                                Destroy(rectangles[i]);
                                rectangles.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                yield return null;
            }

            // Hides the cursor for the capture and shows it again at the end.
            Cursor.visible = false;

            // ReadPixels needs the frame to be fully rendered, so the capture waits for the end of
            // the frame.
            yield return new WaitForEndOfFrame();

            // The texture covers the whole screen, so the capture includes the drawn rectangles,
            // which are destroyed only afterwards.
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            texture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);

            int currentLevel = uFrameKernel.Container.Resolve<LevelSettingsService>().currentLevel;

            // Saves as ../Guides/<level>_<guide>.png, for example level 5, third guide gives
            // 5_2.png.
            File.WriteAllBytes(PathUtils.GetPath(string.Format("../Guides/{0}_{1}.png", currentLevel, currentGuide)), texture.EncodeToPNG());
            Destroy(texture);

            for (int i = 0; i < rectangles.Count; i++)
            {
                Destroy(rectangles[i]);
            }

            rectangles.Clear();

            guideEditor.SetActive(false);

            // Pops the "guide-editor" frame pushed at the start.
            uFrameKernel.Container.Resolve<InputService>().Pop();

            currentGuide++;

            Cursor.visible = true;
        }
    }
}
