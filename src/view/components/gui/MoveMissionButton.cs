/*
 * Switches a move button between three looks. SetAsNormal shows a vehicle icon with an empty bar,
 * SetAsMission shows a mission icon whose bar SetMissionProgress fills each frame, and
 * SetAsMissionComplete shows a completion icon with the bar hidden. normalSprite remembers which
 * vehicle icon SetAsNormal chose, so the other states can hide it.
 */
using System;
using model.vo.legomodel;
using UnityEngine;
using view.components.island;
using view.components.gui;
using model.vo.island;

namespace view.components.gui
{
	public class MoveMissionButton : MonoBehaviour
	{
		#region inspector 
		[SerializeField] private UIProgressBar progressBar;
		private UISprite normalSprite;
		private UISprite[] allSprites;
		[SerializeField] private UISprite spriteBoat;
		[SerializeField] private UISprite spriteCar;
		[SerializeField] private UISprite spriteHeli;
		[SerializeField] private UISprite spritePlane;
		[SerializeField] private UISprite spriteTrain;
		[SerializeField] private UISprite missionSprite;
		[SerializeField] private UISprite missionCompleteSprite;
		[SerializeField] private UISprite fill;
		[SerializeField] private UISprite bg;
		#endregion
		
		public void Awake() {
			// Only the five vehicle sprites are listed here; SetAsNormal disables them all before
			// enabling one.
			allSprites = new UISprite[]{ spriteBoat, spriteCar, spriteHeli, spritePlane, spriteTrain };
		}
		
		public void SetAsNormal(VehicleEnum.VEHICLE_CLASS vehicleClass) {
			
			for(var s = 0; s < allSprites.Length; s++) {
				allSprites[s].enabled = false;
			}
			
			switch(vehicleClass) {
			case VehicleEnum.VEHICLE_CLASS.BOAT:
				normalSprite = spriteBoat;
				break;
			case VehicleEnum.VEHICLE_CLASS.HELICOPTER:
				normalSprite = spriteHeli;
				break;
			case VehicleEnum.VEHICLE_CLASS.PLANE:
				normalSprite = spritePlane;
				break;
			case VehicleEnum.VEHICLE_CLASS.TRAIN:
				normalSprite = spriteTrain;
				break;
			// Any unlisted vehicle class falls through to the car sprite, the same as CAR.
			default:
			case VehicleEnum.VEHICLE_CLASS.CAR:
				normalSprite = spriteCar;
				break;
			}
			normalSprite.enabled = true;
			missionSprite.gameObject.SetActive(false);
			missionCompleteSprite.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(true);
			fill.enabled = false;
			progressBar.value = 0;
		}

		public void SetAsMission() {
			
			if(normalSprite != null) normalSprite.enabled = false;
			missionSprite.gameObject.SetActive(true);
			missionCompleteSprite.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(true);
			progressBar.value = 0;
		}
		
		public void SetAsMissionComplete() {
			
			// The vehicle sprite is hidden only once SetAsNormal has chosen one.
			if(normalSprite != null) normalSprite.enabled = false;
			missionSprite.gameObject.SetActive(false);
			missionCompleteSprite.gameObject.SetActive(true);
			progressBar.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// the slot emits every frame the progress of the way
		/// </summary>
		/// <param name="progress">
		/// A <see cref="System.Single"/>
		/// </param>
		public void SetMissionProgress(System.Single progress) {
			// The fill is hidden at zero so a route that has not started shows an empty bar. Any
			// positive value, e.g. 0.4, shows it.
			fill.enabled = progress > 0;
			progressBar.value = progress;
			missionSprite.gameObject.SetActive(true);
		}
		
	}
}
