/*
 * Lays copies of a prefab along the road 32 units apart, then recycles them as the player
 * advances. Each time the player passes the next 32-unit mark, one copy is added past the last one
 * and the oldest child is destroyed, so the count stays constant.
 */
using UnityEngine;
using UniRx;

public class RoadStuffController : MonoBehaviour {

	public GameObject player, roads;
	public GameObject preRoadStuff;
	float roadLength;
	float roadStuffLength = 32;
	float roadStuffTotalLength;
	float nextPlayerPosZForRoadStuff;

	// Use this for initialization
	void Start () {
		for(int i = 0; i < transform.childCount; i++) {
			// Destroy takes effect at end of frame, so childCount and indices stay valid during
			// this loop.
			Destroy(transform.GetChild(i).gameObject);
		}

		// One road mesh's z size times the road child count minus two, e.g. 40 × (7 - 2) = 200.
		roadLength = GetBoundsOfGameObject(roads).size.z * (roads.transform.childCount - 2);
		float posZ = 0f;

		// Starts at -roadLength / 2. With 200, copies go at -100, -68, … 60 (six of them),
		// stopping once posZ + 16 reaches 208.
		while(roadStuffTotalLength < roadLength) {
			Instantiate(preRoadStuff,
						new Vector3(preRoadStuff.transform.position.x, 0.2f, posZ - roadLength / 2),
						preRoadStuff.transform.rotation,
						transform);
			posZ += roadStuffLength;
			roadStuffTotalLength = posZ + roadStuffLength / 2;
		}

		nextPlayerPosZForRoadStuff = player.transform.position.z + roadStuffLength;

		var updStream = Observable.EveryUpdate();

		updStream
			.Where(_ => nextPlayerPosZForRoadStuff < player.transform.position.z)
			.Subscribe(_ => {
				Instantiate(preRoadStuff,
							new Vector3(preRoadStuff.transform.position.x, 0.2f, posZ - roadLength / 2),
							preRoadStuff.transform.rotation,
							transform);
				posZ += roadStuffLength;
				roadStuffTotalLength = posZ + roadStuffLength / 2;
				nextPlayerPosZForRoadStuff += roadStuffLength;
				// Child 0 is the oldest copy because new ones are added at the end of the child
				// list.
				Destroy(transform.GetChild(0).gameObject);
			}).AddTo(this.gameObject);
	}

	Bounds GetBoundsOfGameObject(GameObject gO) {
		var mr = gO.GetComponentInChildren<MeshRenderer>();
		return mr.bounds;
	}
}
