/*
 * Build slot that bounces its model repeatedly and carries drag visuals. StartJumpAnim bounces
 * once immediately, then every three seconds via InvokeRepeating. StopJumpAnim cancels that
 * repeat, stops any iTween on the model and snaps it back to the slot position. A crosshair and a
 * range visual are parented to the slot on first add, and RemoveDragVisuals destroys both.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace view.components.island
{
    public class MicroBuildSlot : BuildSlot
    {
        private GameObject crosshair;
        private GameObject rangeVisual;
        public bool moveable { get; set; }
        
        public void StartJumpAnim()
        {
            OnRepeatTimer();
            StartTimer(3.0f);
        }

        public void StartTimer(float interval)
        {
            // The repeat is bound by the method name string, so renaming OnRepeatTimer would
            // silently stop it; CancelInvoke in StopJumpAnim uses the same name.
            InvokeRepeating("OnRepeatTimer", interval, interval);
        }

        private void OnRepeatTimer()
        {
            helpers.StandardAnimation.BouncePosition(model, new Vector3(0, 10, 0), 0.8f);
        }

        public void StopJumpAnim()
        {
            CancelInvoke("OnRepeatTimer");
            iTween.Stop(model);
            model.transform.position = transform.position;
        }

        public void AddCrosshair(GameObject crosshair)
        {
            // Stops an earlier appear coroutine so its delayed switch to pulseloop cannot cut into
            // the new Appear animation.
            StopAllCoroutines();
            StartCoroutine(CrosshairAppear(crosshair));
        }

        private IEnumerator CrosshairAppear(GameObject crosshair)
        {
            // Only the first crosshair is stored and parented; a later one still has its
            // animations played but stays where it is.
            if (this.crosshair == null)
            {
                this.crosshair = crosshair;
                crosshair.transform.parent = transform;
                crosshair.transform.localPosition = Vector3.zero;
            }
            Animation[] anim = crosshair.GetComponentsInChildren<Animation>();
            foreach (Animation a in anim)
            {
                a.Play("Appear");
            }
            yield return new WaitForSeconds(0.4f);
            foreach (Animation a in anim)
            {
                a.Play("pulseloop");
            }
        }

        public void AddRangeVisual(GameObject rangeVisual)
        {
            if (this.rangeVisual == null)
            {
                this.rangeVisual = rangeVisual;
                rangeVisual.transform.parent = transform;
                rangeVisual.transform.localPosition = Vector3.zero;
            }
        }

        public void RemoveDragVisuals()
        {
            if (crosshair != null)
            {
                Destroy(crosshair);
            }
            if (rangeVisual != null)
            {
                Destroy(rangeVisual);
            }
        }

        
    }
}
