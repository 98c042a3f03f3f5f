/*
 * Drives a spring-back slider. Pressing the thumb starts a drag that follows the mouse along the
 * background's x range at a fixed y; after release, Update shrinks the thumb's position toward the
 * origin each frame. Each frame with thumb x beyond 5% of bgMaxX sends that ratio through
 * OnSlider, roughly -1 to 1.
 */
using System.Linq;
using UnityEngine;

namespace view.components.gui {
	public class RotateSlider : MonoBehaviour {
		private UIWidget thumb;
		private UIWidget bg;
		private bool isDragging;
		private Vector3 offset;
		private float bgMinX;
		private float bgMaxX;
		private float bgY;

		public delegate void SlideEvent(float amount);
		public event SlideEvent OnSlider;

		public void Awake() {
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			
			// First throws if no child widget is named Bg or Thumb; Thumb also needs a
			// BuildButton.
			this.bg = (from g in widgets where g.name == "Bg" select g).First();
			this.thumb = (from g in widgets where g.name == "Thumb" select g).First();
			
			BuildButton thumbInteractive = this.thumb.GetComponent<BuildButton>();
			
			thumbInteractive.OnPress += HandleOnPress;
			thumbInteractive.OnRelease += HandleOnRelease;
			thumbInteractive.OnReleaseOutside += HandleOnReleaseOutside;
			
		}
			
		private void HandleOnPress(string id) {
			this.isDragging = true;
				
			Vector3 bgLP = this.bg.transform.localPosition;
			// Example: track at x 0, width 300, thumb width 40 gives limits -130 to 130; widths
			// are ints, so halves round down.
			bgMinX = bgLP.x - (this.bg.width / 2) + (this.thumb.width / 2);
			bgMaxX = bgLP.x + (this.bg.width / 2) - (this.thumb.width / 2);
			bgY = bgLP.y;
					
			// Keeps the grab point under the cursor while dragging.
			this.offset = this.thumb.transform.localPosition - Input.mousePosition;
		}

		private void HandleOnRelease(string id) {
			this.isDragging = false;
		}

		private void HandleOnReleaseOutside(string id) {
			this.isDragging = false;
		}


		private void Update() {

			if (isDragging) {
				Vector3 newMousePos = Input.mousePosition + offset;
				
				newMousePos.y = bgY;
				newMousePos.x = Mathf.Clamp(newMousePos.x, bgMinX, bgMaxX);
				this.thumb.transform.localPosition = newMousePos;
				
			} else {
				// Divides all axes by 1.2 per frame; from 130 it reaches 6.5 (5%) after about 17
				// frames.
				this.thumb.transform.localPosition = this.thumb.transform.localPosition / 1.2f;
			}
			
			if ( Mathf.Abs( this.thumb.transform.localPosition.x / bgMaxX ) > 0.05f ) {
				
				if (OnSlider != null) {
					OnSlider(this.thumb.transform.localPosition.x / bgMaxX);
				}
			}
		}
		
		
	}

}
