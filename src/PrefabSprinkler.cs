using UnityEngine;

/// <summary>
/// Sprinkles objects along defined shapes.
/// </summary>
public class PrefabSprinkler : MonoBehaviour
{
	public int numObjects;
	public GameObject[] prefabs;
	public float radius;
	public Vector3 scale;

	// Start is called before the first parm of the Update method is executed
	void Start ()
	{
		// Get the center point to use it when calculating points
		var centerPos = this.gameObject.transform.position;
		 
		// Will use this variable when calculating the position for an object
		// This value will be changed accordingly to keep the track of the angle
		var ang = 0f;
		 
		// Loop through the count of the objects
		for (var counter = 0; counter < numObjects; counter++)
		{
			// A vector 3 to keep position
			var pos = new Vector3();

			if (type == Type.CIRCLE_EDGE)
			{
				pos = RandomCircle(centerPos, radius, ang);
                // The objects are spread evenly round the whole circle.
                ang += 360f / numObjects;
			}
			else if (type == Type.CIRCLE_VOLUME)
			{
				// This samples a filled disc on the XZ plane at the height of the centre.
				var offset = Random.insideUnitCircle * radius;
				pos = new Vector3(centerPos.x + offset.x, centerPos.y, centerPos.z + offset.y);
			}
            
			// Get a random object prefab
            // Instantiate it
			var newQuat = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
			// Random.Range with ints excludes the upper bound, so every prefab index can be
			// picked.
			GameObject spawned = Instantiate(prefabs[Random.Range(0, prefabs.Length)], pos, newQuat);
			// Set the scale of the instantiated object
			spawned.transform.localScale = scale;
		}
	}

	Vector3 RandomCircle(Vector3 center, float radius, float ang)
	{
		Vector3 pos;
		pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
		// Points on the circle edge are placed at the height of the centre.
		pos.y = center.y;
		pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);
		// Return the new vector3 position value
		return pos;
	}

	public enum Type
	{
		CIRCLE_EDGE,
		CIRCLE_VOLUME
	}
	public Type type;
}
