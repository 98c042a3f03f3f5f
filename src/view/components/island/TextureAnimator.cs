/*
 * Plays a sprite sheet of x columns by y rows at FPS frames per second on a random subset of
 * WaveMeshes and hides the rest. Start scales each mesh's texture to one cell. Update steps a
 * shared offset through the cells, and after x*y frames FindNextWaves hides every mesh and picks a
 * new subset.
 */
using UnityEngine;
using System;

namespace view.components.island
{
	public class TextureAnimator : MonoBehaviour
	{		
		public GameObject[] WaveMeshes;
		public int minAnimations;
		public int maxAnimations;
		public int x;
		public int y;
		public float FPS;
		private float CurrentXOffset;
		private float CurrentYOffset;
		private int CurrentFrame;
		private float TimePrFrame;
		private bool[] WaveAnimating;
		private int AmountOfFrames;
		private float NextFrame;
	
		void Start()
		{
			AmountOfFrames = x * y;
			// Seconds between frames. For example, an FPS of 30 gives 1/30 s.
			TimePrFrame = 1 / FPS;
			
			foreach( GameObject WaveMesh in WaveMeshes)
			{
				WaveMesh.renderer.material.mainTextureScale = new Vector2( 1 / (float)x, 1 / (float)y );
			}
			NextFrame = Time.time + TimePrFrame;
			FindNextWaves();
		}
		
		void Update()
		{
		
			if( Time.time > NextFrame )
			{
				for( int i = 0; i < WaveMeshes.Length; i++ )
				{
					if( WaveAnimating[i] )
					{
						WaveMeshes[i].renderer.material.mainTextureOffset = new Vector2( CurrentXOffset, CurrentYOffset );
					}
				}
				// The offset is applied before it advances. With x = 4 it runs 0, 0.25, 0.5, 0.75,
				// then wraps to 0 and moves up one row.
				CurrentXOffset += 1 / (float)x;
				if( CurrentXOffset >= 1)
				{
					CurrentXOffset = 0;
					CurrentYOffset += 1 / (float)y;
				}
				CurrentFrame++;
				if( CurrentFrame >= AmountOfFrames )
				{
					FindNextWaves();
				}
				NextFrame = Time.time + TimePrFrame;
			}
		}
		
		void FindNextWaves()
		{
			CurrentFrame = 0;
			CurrentXOffset = 0;
			CurrentYOffset = 0;
			WaveAnimating = new bool[WaveMeshes.Length];
			foreach( GameObject WaveMesh in WaveMeshes)
			{
				WaveMesh.renderer.enabled = false;
			}
			// Integer Range excludes maxAnimations, and repeated picks can land on the same mesh.
			int numToAnimate = UnityEngine.Random.Range( minAnimations, maxAnimations );
			for( int i = 0; i < numToAnimate; i++ )
			{
				int waveToAnimate = UnityEngine.Random.Range( 0, WaveAnimating.Length );
				WaveAnimating[ waveToAnimate ] = true;
				WaveMeshes[waveToAnimate].renderer.enabled = true;
			}
		}
	}
}
