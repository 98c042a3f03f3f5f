/*
 * Holds a cloud's particle and camera; UpdateMaterial stores the camera and hides the mesh.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
	public void UpdateMaterial(Camera look)
	{
		this.lookCam = look;
		GetComponent<MeshRenderer>().enabled = false;
	}

	private void Update()
	{
	}

	public ParticleSystem.Particle particle;

	private Camera lookCam;

	private int upMod;
}
