/*
 * Shows designs taken from the sell station's queue as a stack of icons on this display, and hands
 * the whole stack back when a customer buys. Awake registers the display with SellStation and
 * builds a fixed pool of maxStackSize sprite renderers. ShowcaseDesign adds a design, plays a
 * fly-in effect, and refreshes the icons once the throw time has passed. CustomerChosenDesign
 * empties the stack and then asks the queue for a replacement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lorlara.FX;

namespace Lorlara {
    public class Display : MonoBehaviour, IInteractable {
        [HideInInspector] public List<ActiveDesign> showcasingDesign = new List<ActiveDesign>();
        public int maxStackSize = 50;
        public int unlockedStackSize = 2;
        public Color bottomLayerColour = Color.black;
        public Color topLayerColour = Color.white;
        float designScaleFactor = 0.3f;
        List<SpriteRenderer> subSprites = new List<SpriteRenderer>();
        public Vector3 minStackOffset;
        public Vector3 maxStackOffset;
        public float minRotation = 10f;
        public float maxRotation = 45f;
        /// <summary>
        /// Tracks showcasingDesign.Count, but rises as soon as a design is sent, before its icon
        /// appears; both reset together.
        /// </summary>
        int designStackCount;
        /// <summary>
        /// One colour step per layer, set in CreateSubSprites, so Awake must run before
        /// UpdateSprites.
        /// </summary>
        float designStackRangeSize;
        WaitForSeconds waitForThrow;

        void Awake() {
            SellStation.RegisterDisplay(this);
            CreateSubSprites();
        }

        void Start() {
            waitForThrow = new WaitForSeconds(GameManager.Instance.Settings.ItemThrowTime);
        }

        /// <summary>
        /// Adds at most one design per call, and only while the stack is below its unlocked size.
        /// </summary>
        public void Interact() {
            if (showcasingDesign.Count < unlockedStackSize)
                if (SellStation.CanRequestDesignFromQueue()) {
                    ShowcaseDesign(SellStation.RequestDesignFromQueue());
                }
        }

        public bool HasDesign() {
            return designStackCount > 0;
        }

        public bool RoomForDesign() {
            return designStackCount < unlockedStackSize;
        }
        //  new design is pushed to the back of the list
        public void ShowcaseDesign(ActiveDesign design) {
            showcasingDesign.Add(design);
            FXPooling.CallFX<FXFromTo>(FXID.FlyFromTo, design.worldLocation).Setup(transform.position,
                design.Design.Icon, GameManager.Instance.Settings.ItemThrowTime, true, Color.white, null);
            designStackCount++;
            // The display counts as occupied at once, but its icons refresh only after the throw
            // finishes.
            StartCoroutine(WaitToRecieveDesign(design));
        }

        IEnumerator WaitToRecieveDesign(ActiveDesign design) {
            yield return waitForThrow;
            UpdateSprites();
            design.worldLocation = transform.position;
        }

        //  sell all designs on the stack and return them in order sold
        public ActiveDesign[] CustomerChosenDesign() {
            // Clears the icons, hands over the current list as an array, and starts a fresh one,
            // so the array returned stays unchanged.
            ClearSprites();
            ActiveDesign[] designs = showcasingDesign.ToArray();
            showcasingDesign = new List<ActiveDesign>();
            designStackCount = 0;
            // Refills the emptied display with one design from the queue, if any is waiting.
            Interact();

            return designs;
        }

        public ActiveDesign GetFirstDesign() {
            return showcasingDesign[0];
        }

        public void UpdateSprites() {
            for (int i = 0; i < showcasingDesign.Count; i++) {
                if (i < showcasingDesign.Count)
                    subSprites[i].sprite = showcasingDesign[i].Design.Icon;

                if (i >= showcasingDesign.Count)
                    subSprites[i].sprite = null;
            }

            for (int i = showcasingDesign.Count - 1; i >= 0; i--) {
                // The top layer gets 1, full topLayerColour, and each layer below it is one step
                // darker; with maxStackSize 50 and three designs, indices 2, 1 and 0 get 1, 0.98
                // and 0.96.
                float desiredLerp = 1 - designStackRangeSize * (showcasingDesign.Count - (i + 1));

                subSprites[i].color = Color.Lerp(bottomLayerColour, topLayerColour, desiredLerp);
            }
        }

        void ClearSprites() {
            for (int i = 0; i < subSprites.Count; i++) {
                subSprites[i].sprite = null;
            }
        }

        void CreateSubSprites() {
            // The pool holds exactly maxStackSize renderers, so the stack must never grow past
            // maxStackSize, which also limits SetStackSize.
            designStackRangeSize = 1f / maxStackSize;

            for (int i = 0; i < maxStackSize; i++) {
                GameObject GO = new GameObject("Display Sprite " + i);
                GO.transform.parent = transform;
                GO.transform.localPosition = Vector3.zero;
                GO.transform.localScale = new Vector3(designScaleFactor,
                    designScaleFactor, designScaleFactor);
                Vector3 desiredOffset = minStackOffset;
                desiredOffset.x = Random.Range(minStackOffset.x, maxStackOffset.x);
                desiredOffset.y = Random.Range(minStackOffset.y, maxStackOffset.y);
                // Layer i sits i times its own random offset from the centre, and the z offset
                // always comes from minStackOffset.
                GO.transform.localPosition += desiredOffset * i;
                Vector3 desiredRotation = Vector3.zero;
                desiredRotation.z = Random.Range(minRotation, maxRotation);
                GO.transform.Rotate(GO.transform.InverseTransformDirection(desiredRotation));
                SpriteRenderer spriteRenderer = GO.AddComponent<SpriteRenderer>();
                // Higher indices draw on top, matching the newest design being last in the list.
                spriteRenderer.sortingOrder = i;
                subSprites.Add(spriteRenderer);
            }
        }

        public void SetStackSize(int stackSize) {
            unlockedStackSize = stackSize;
        }



        public int GetDeisgnStackCount() {
            return designStackCount;
        }



    }
}
