using System.Collections.Generic;
using UnityEngine;

/**
 * Spawns objects randomly around a given game object's position.
 * an object is spawned only if it's minimum distance is at least minDistFromLast ahead of any of the
 * last lookBack objects.
 */
public class Spawner : MonoBehaviour
{
	[Header("Item To Spawn")]
	public GameObject[] items;

	[Header("Spawn Shape")]
	public int minRadius;
	public int maxRadius;
	public float xMax;
	public float zMax;
	
	[Header("Spawn Conditions")]
	public float minDistFromLast;
	public int lookBack;
	public float[] itemSpawnProb;

	private List<Vector2> prev;
	private FallingPowerupContainer.PowerupType previousSpawnedPowerup;
	
	
	/**
	 * Spawns an object if all conditions are met.
	 */
	protected void Update()
	{
		// The list is created lazily with a seed point at the origin, so the first spawn already
		// keeps minDistFromLast away from the centre of the world plane.
		if (this.prev == null)
		{
			this.prev = new List<Vector2>();
			prev.Add(new Vector2(0, 0));
		}

		if (ShouldSpawn())
		{
			Spawn();
		}
	}

	/**
	 * Returns whether this spawner should spawn an object.
	 */
	protected virtual bool ShouldSpawn()
	{
		return false;
	}
	
	/**
	 * Picks the item to spawn according to the spawn probabilities.
	 */
	protected GameObject GetItemToSpawn()
	{
		// The roll is in [0,1], so itemSpawnProb is read as a cumulative table; with probabilities
		// 0.2 and 0.8, a roll of 0.5 passes 0.2, stops at 1.0 and picks items[1].
		var spawnRoll = Random.value;
		
		// A single item skips the table, so itemSpawnProb may be left empty in that case.
		if (items.Length == 1)
		{
			return items[0];	
		}
		
		var runningSum = 0f;
		for (var i = 0; i < items.Length; i++)
		{
			runningSum += itemSpawnProb[i];
			if (spawnRoll < runningSum)
			{
				return items[i];
			}
		}
		
		// A roll of 1, or a table that rounding leaves just short of 1, takes the last item.
		return items[items.Length - 1];
	}
	
	/**
	 * Spawn an object.
	 */
	protected virtual void Spawn()
	{
		var go = GetItemToSpawn();
		
		// Where to spawn.
		var newX = transform.position.x +
		           Random.insideUnitCircle.x * xMax;
		var newY = transform.position.z +
		           Random.insideUnitCircle.y * zMax;

		var acceptablePosition = false;

		// The loop repeats until a spot is found, so a minDistFromLast that is too large for the
		// area can keep it running forever.
		while (!acceptablePosition)
		{
			newX = transform.position.x +
			       Random.insideUnitCircle.x * xMax;
			newY = transform.position.z +
			       Random.insideUnitCircle.y * zMax;

			// A non-zero minRadius replaces the box sample with a ring: a random direction at a
			// whole-number distance from minRadius up to, but not including, maxRadius.
			if (minRadius != 0)
			{
				var offset = Random.insideUnitCircle.normalized;
				var dist = Random.Range(minRadius, maxRadius);
				offset *= dist;
				newX = offset.x + transform.position.x;
				newY = offset.y + transform.position.z;
			}
			
			acceptablePosition = true;
			
			// Only the last lookBack entries of prev are checked, walking backwards from the
			// newest one.
			for (var i = prev.Count; i > Mathf.Max(0, prev.Count - lookBack); i--)
			{
				var previousSpawn = prev[i-1];
				var distance = (previousSpawn - new Vector2(newX, newY)).magnitude;
				if (distance < minDistFromLast)
				{
					acceptablePosition = false;
					break; 
				}
			}
		}
		
		prev.Add(new Vector2(newX, newY));
		
		// Spawn at a fixed height, but slightly randomized orientation.
		var spawned = Instantiate(go,
			new Vector3(newX, 60, newY),
			Quaternion.Euler(-85,
				Random.insideUnitCircle.x * 360,
				Random.insideUnitCircle.y * 360));

		// marking this powerup as the latest spawned type powerup
		// this is to help prevent spawning the same powerups multiple times at once
		FallingPowerupContainer container = spawned.GetComponent<FallingPowerupContainer>();
		if (container)
		{
			var spawnRoll = container.GetContains();
			// If the roll matches the last type, the container rolls again so that the same
			// powerup type does not come twice in a row.
			if (FallingPowerupContainer._getPowerupType(spawnRoll) == previousSpawnedPowerup)
			{
				container.ReRollContains(previousSpawnedPowerup);
			}

			previousSpawnedPowerup = FallingPowerupContainer._getPowerupType(container.GetContains());
		}

		// make spawned anvils spawned the right way around
		AnvilController anvilController = spawned.GetComponent<AnvilController>();
		// Anchor anvils get their own rotation in place of the tilted default one.
		if (anvilController != null && anvilController.isAnchor)
		{
			spawned.transform.rotation =  Quaternion.Euler(
				0,
				Random.insideUnitCircle.x * 360,
				90);
		}
	}
}
