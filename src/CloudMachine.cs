/*
 * Scatters copies of a template cloud into randomly placed and randomly yawed clusters, and draws
 * each cloud as one particle of the attached ParticleSystem. Start clones the template, groups the
 * clones under cluster objects inside a box raised by centerHeight, and builds the particle array.
 * Every Update then copies each cloud's world position into its particle, pushes the array to the
 * system and drifts the clusters with the wind. The template is the first entry of the cloud list,
 * so the list and the array both hold numClouds * numSubClouds + 1 entries with matching indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CloudMachine : MonoBehaviour
{
	private void Start()
	{
		this.psys = GetComponent<ParticleSystem>();
		this.clusters = new List<Transform>();
		this.clouds = new List<Cloud>();
		this.clouds.Add(this.cloudSource);
		// The Vector2 converts to (x, y, 0), so zeroing y leaves a wind of up to 10 units per
		// second along x only.
		this.winddir = UnityEngine.Random.insideUnitCircle * 10f;
		this.winddir.y = 0f;
		if (!this.randomDirection)
		{
			this.winddir = this.nonRandomDir;
		}
		int particleIndex = 0;
		this.parts = new ParticleSystem.Particle[this.numClouds * this.numSubClouds + 1];
		for (int i = 0; i < this.numClouds * this.numSubClouds; i++)
		{
			GameObject copy = (GameObject)UnityEngine.Object.Instantiate(this.cloudSource.gameObject);
			Cloud cloud = copy.GetComponent<Cloud>();
			this.clouds.Add(cloud);
			ParticleSystem.Particle particle = default(ParticleSystem.Particle);
			particle.startLifetime = 10f;
			// Random.Range over ints excludes 16, so the remaining lifetime is 0 to 9.375 in steps
			// of 0.625, out of a start lifetime of 10.
			particle.lifetime = 0.0625f * UnityEngine.Random.Range(0, 16) * 10f;
			particle.size = this.subCloudSize * 200f;
			particle.color = Color.white;
			this.parts[particleIndex++] = particle;
			cloud.particle = particle;
		}
		// The extra slot takes a particle like the others, so the last cloud is drawn too.
		this.parts[particleIndex] = this.parts[0];
		// Starting above numSubClouds makes the first cloud open a cluster; each cluster then
		// takes numSubClouds + 1 clouds, so with the defaults 11 clouds form clusters of 3, 3, 3
		// and 2.
		int cloudsInCluster = this.numSubClouds + 1;
		Vector3 clusterPosition = Vector3.zero;
		GameObject cluster = null;
		foreach (Cloud cloud in this.clouds)
		{
			if (cloudsInCluster > this.numSubClouds)
			{
				cluster = new GameObject("cluster");
				cluster.transform.parent = base.transform;
				this.clusters.Add(cluster.transform);
				clusterPosition = new Vector3(UnityEngine.Random.Range(-this.areaSize3Ds.x / 2f, this.areaSize3Ds.x / 2f), UnityEngine.Random.Range(-this.areaSize3Ds.y / 2f, this.areaSize3Ds.y / 2f), UnityEngine.Random.Range(-this.areaSize3Ds.z / 2f, this.areaSize3Ds.z / 2f));
				clusterPosition.y += this.centerHeight;
				cluster.transform.localPosition = clusterPosition;
				cloudsInCluster = 0;
			}
			cloud.transform.parent = cluster.transform;
			// Integer ranges exclude the maximum, so offsets run -5..4, -1..0 and -2..1, times
			// cloudSize.
			cloud.transform.localPosition = new Vector3((float)UnityEngine.Random.Range(-5, 5), (float)UnityEngine.Random.Range(-1, 1), (float)UnityEngine.Random.Range(-2, 2)) * this.cloudSize;
			cloud.transform.localScale = new Vector3((float)UnityEngine.Random.Range(1, 3), (float)UnityEngine.Random.Range(1, 3), (float)UnityEngine.Random.Range(1, 3)) * this.subCloudSize;
			cloud.transform.localRotation = Quaternion.AngleAxis((float)UnityEngine.Random.Range(0, 360), UnityEngine.Random.insideUnitSphere);
			cloud.UpdateMaterial(this.camera);
			cloud.particle.position = cloud.transform.position;
			cloudsInCluster++;
		}
		foreach (Transform clusterTransform in this.clusters)
		{
			clusterTransform.rotation = Quaternion.AngleAxis((float)UnityEngine.Random.Range(0, 360), Vector3.up);
		}
	}

	private void Update()
	{
		int particleIndex = 0;
		foreach (Cloud cloud in this.clouds)
		{
			this.parts[particleIndex].position = cloud.transform.position;
			particleIndex++;
		}
		this.psys.SetParticles(this.parts, this.parts.Length);
		Vector3 drift = this.winddir * Time.deltaTime;
		foreach (Transform cluster in this.clusters)
		{
			cluster.position = cluster.transform.position + drift;
			Vector3 position = cluster.position;
			position.y = 0f;
			// Measured on the horizontal plane from the world origin; past 800 the cluster jumps
			// to the mirrored side at 90 percent, so x 810, z 0 becomes x -729.
			if (position.magnitude > 800f)
			{
				cluster.position = new Vector3(-cluster.position.x * 0.9f, cluster.position.y, -cluster.position.z * 0.9f);
			}
		}
	}

	public float areaSize = 100f;

	public Vector3 areaSize3Ds = new Vector3(700f, 40f, 700f);

	public float centerHeight = 100f;

	public int numClouds = 5;

	public int numSubClouds = 2;

	public float cloudSize = 20f;

	public float subCloudSize = 20f;

	public Cloud cloudSource;

	private List<Cloud> clouds;

	private List<Transform> clusters;

	public Camera camera;

	private Vector3 winddir;

	public bool randomDirection = true;

	public Vector3 nonRandomDir = Vector3.zero;

	private ParticleSystem psys;

	private ParticleSystem.Particle[] parts;
}
