/*
 * Holds a world's type and the levels that belong to it.
 */
namespace BrivaTor.Palazzo {
	using UnityEngine;

	public class PalazzoWorld : MonoBehaviour {
		public WorldType world;
		public PalazzoComponentLevel[] levels;
	}
}
