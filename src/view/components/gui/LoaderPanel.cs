/*
 * Drives a loading box with a slide in and out tween, an icon mode and an eased progress bar. In
 * icon mode the looping loader replaces the bar. While the object is active, each frame raises
 * OnProgressRequest so a listener can call SetProgress, then moves the bar toward the target.
 * DoFillAnim tweens the target up to 1 and raises OnFillAnimComplete at the end. AnimOut raises
 * OnAnimatedOut after the box slides back.
 */
using System.Collections;
using UnityEngine;
using view;

namespace view.components.gui
{
    public class LoaderPanel : MonoBehaviour
    {
        [SerializeField]
        private UIWidget box;
        [SerializeField]
        private TweenPosition boxAnim;
        [SerializeField]
        private UIWidget legoIDIcon;
        [SerializeField]
        private TweenScale legoIDIconAnim;
        [SerializeField]
        private UIProgressBar progressBar;
        [SerializeField]
        private UIWidget loopLoader;
        private float targetProgress = 0;
        public event MainGuiMediator.GuiEvent OnProgressRequest;
        public event MainGuiMediator.GuiEvent OnFillAnimComplete;
        public event MainGuiMediator.GuiEvent OnAnimatedOut;
        public void Awake()
        {
            // Snaps the tweened transform to its end position and stops the tween, so nothing
            // plays on load.
            this.boxAnim.transform.localPosition = this.boxAnim.to;
            this.boxAnim.enabled = false;
        }

        public void ShowLegoID(bool value)
        {
            if (value)
            {
                this.legoIDIconAnim.PlayForward();
            }
            else
            {
                this.legoIDIconAnim.PlayReverse();
            }
            // Hiding both bar widgets while the icon shows leaves the looping loader as the only
            // progress indicator.
            this.progressBar.foregroundWidget.gameObject.SetActive(!value);
            this.progressBar.backgroundWidget.gameObject.SetActive(!value);
            this.loopLoader.gameObject.SetActive(value);
        }

        public void AnimIn()
        {
            // Skips replaying when the box already sits at the tween's end position.
            if (this.box.gameObject.transform.localPosition == this.boxAnim.to)
            {
                return;
            }
            this.boxAnim.enabled = true;
            this.boxAnim.delay = 0f;
            this.boxAnim.PlayForward();
        }

        public void AnimOut()
        {
            this.StartCoroutine(this.DoAnimOut());
        }

        private IEnumerator DoAnimOut()
        {
            // Waits a quarter second before sliding out, then waits the tween's duration so
            // OnAnimatedOut fires about when the reverse ends.
            yield return new WaitForSeconds(0.25f);
            this.boxAnim.PlayReverse();
            yield return new WaitForSeconds(this.boxAnim.duration);
            if (this.OnAnimatedOut != null)
            {
                this.OnAnimatedOut();
            }
        }

        private void Update()
        {
            if (this.gameObject.activeSelf)
            {
                if (this.OnProgressRequest != null)
                {
                    this.OnProgressRequest();
                }
                // Closes 20% of the remaining gap each frame. Going from 0 toward 1, the bar reads
                // 0.2, 0.36, 0.488 and so on, so the fill speed depends on frame rate.
                this.progressBar.value += (targetProgress - this.progressBar.value) * 0.2f;
            }
        }

        public void SetProgress(float value)
        {
            // A zero value also snaps the bar to empty, so a restart does not animate down from
            // the old value.
            if (value == 0)
            {
                this.progressBar.value = 0;
            }
            this.targetProgress = value;
        }

        public void DoFillAnim(float from)
        {
            // iTween calls SetProgress by name on every update with the interpolated value, and
            // calls FillAnimComplete by name at the end. Renaming either method breaks the tween.
            iTween.ValueTo(this.gameObject, iTween.Hash(new object[]
                                                            {
                                                                    "from", from, 
                                                                    "to", 1f, 
                                                                    "time", 1f, 
                                                                    "onupdate", "SetProgress", 
                                                                    "onupdatetarget", this.gameObject, 
                                                                    "oncomplete", "FillAnimComplete", 
                                                                    "oncompletetarget", this.gameObject, 
                                                                    "easetype", "easeInOutCirc"
                                                            }));
        }

        public void FillAnimComplete()
        {
            if (this.OnFillAnimComplete != null)
            {
                this.OnFillAnimComplete();
            }
        }
    }
}
