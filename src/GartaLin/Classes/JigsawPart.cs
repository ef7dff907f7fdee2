using System.Linq;
using UnityEngine;

namespace GartaLin.Classes
{
    /// <summary>
    /// A piece of the jigsaw picture of scene "<prefix>_<N>". It is there once its puzzle part was
    /// found on a level. A tap picks it up, a tap on its slot (the JigsawPartSlot whose slotObject
    /// it is) puts it in; when every slot holds its piece the picture is completed.
    /// </summary>
    public class JigsawPart : MonoBehaviour
    {
        private static JigsawPart selected;

        /// <summary>
        /// The puzzle part this piece shows, as PuzzlePartEntity.GetPartId gives it.
        /// </summary>
        public string partId;

        private bool isPlaced;
        private Collider2D pieceCollider;

        private void Awake()
        {
            pieceCollider = GetComponent<Collider2D>();
            UserProfile profile = UserProfileManager.GetInstance().GetCurrentProfile();

            if (profile.IsPuzzleCompleted(GetPuzzleNumber()))
            {
                isPlaced = true;
            }
            else if (!profile.IsPuzzleCollected(partId))
            {
                gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            if (isPlaced)
            {
                Place();
            }
        }

        private void Update()
        {
            if (isPlaced || !Input.GetMouseButtonDown(0))
            {
                return;
            }

            Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if (pieceCollider.OverlapPoint(point))
            {
                selected = this;
                return;
            }

            JigsawPartSlot slot = GetSlot();
            if (selected == this && slot != null && slot.GetComponent<Collider2D>().OverlapPoint(point))
            {
                selected = null;
                Place();
                CheckCompleted();
            }
        }

        private JigsawPartSlot GetSlot()
        {
            return FindObjectsOfType<JigsawPartSlot>().FirstOrDefault(x => x.slotObject == this);
        }

        private void Place()
        {
            isPlaced = true;
            pieceCollider.enabled = false;
            JigsawPartSlot slot = GetSlot();
            if (slot != null)
            {
                transform.position = slot.transform.position;
            }
        }

        private void CheckCompleted()
        {
            if (FindObjectsOfType<JigsawPartSlot>().Any(x => x.slotObject == null || !x.slotObject.isPlaced))
            {
                return;
            }

            UserProfileManager.GetInstance().GetCurrentProfile().SetPuzzleCompleted(GetPuzzleNumber());
            UserProfileManager.GetInstance().Save();

            JigsawFullImage fullImage = FindObjectOfType<JigsawFullImage>();
            if (fullImage != null)
            {
                fullImage.Complete();
            }
        }

        private static int GetPuzzleNumber()
        {
            return int.Parse(Application.loadedLevelName.Split('_')[1]);
        }
    }
}
