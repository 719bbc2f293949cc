/*
 * Rebuilds a block of ground tiles whenever width or height change, in edit mode as well as at
 * runtime. Each Update passes info to Regenerator.Refresh. Refresh keeps a GroundGeneratorResult
 * ScriptableObject, creating a new one when it is missing or belongs to another parent, and
 * reports a change when its stored copy differs. A change triggers Rebuild, which replaces the
 * child tiles.
 */
using UnityEngine;

namespace SA1 {

[ExecuteInEditMode]
public class GroundGenerator : MonoBehaviour
    {
        public Object tile;

        /// <summary>
        /// Serialized but hidden, so the stored copy of the last info is kept with the component.
        /// </summary>
        [SerializeField] 
        [HideInInspector] 
        GroundGeneratorResult lastResult;

        public GroundGeneratorInfo info = new GroundGeneratorInfo();

        void Update()
        {
            if (Regenerator<GroundGeneratorInfo>.Refresh(this, ref lastResult, info))
            {
                Rebuild();
            }
        }

        /// <summary>
        /// Lays out one tile per unit over width x height as children, the top row with tile 0
        /// and the rows below with tile 1.
        /// </summary>
        void Rebuild()
        {
            // Destroy defers removal, so childCount and the child indexes stay fixed during this
            // loop.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            // width and height are floats, so each loop runs for their ceiling. Example: width 2.5
            // gives tiles at x 0, 1 and 2.
            for (int y = 0; y < info.height; y++)
            {
                for (int x = 0; x < info.width; x++)
                {
                    GameObject t = Instantiate(tile, transform.position + new Vector3(x, y, 0), Quaternion.identity) as GameObject;
                    t.transform.parent = transform;
                    // Only the row where y + 1 >= height gets tile 0. Example: height 3 gives tile
                    // 0 at y 2 and tile 1 at y 0 and 1.
                    t.GetComponent<GroundTileController>().SetTileIndex(y + 1 >= info.height ? 0 : 1);
                }
            }
        }
}

[System.Serializable]
public class GroundGeneratorInfo
    {
        public float width;
        public float height;

	    public bool Equals(GroundGeneratorInfo other)
	    {
		    if (other == null)
			    return false;

		    // Exact float comparison, so any change, however small, counts as different.
		    return other.width == width && other.height == height;
	    }

	    public GroundGeneratorInfo Clone()
	    {
		    // A shallow copy is enough here because both fields are value types.
		    return (GroundGeneratorInfo)MemberwiseClone();
	    }
    }

public class Regenerator<T> : ScriptableObject
{
    public Object Parent;
    public virtual bool UpdateResult(T info)
    {
        // The base class reports no change.
        return false;
    }

    public static bool Refresh<C>(Object parent, ref C lastResult, T newInfo)
        where C : Regenerator<T>
    {
        // A missing result, or one owned by a different parent, is replaced by a new instance tied
        // to this parent.
        if (lastResult == null || lastResult.Parent != parent)
        {
          lastResult = CreateInstance<C>();
          lastResult.Parent = parent;
        }

        return lastResult.UpdateResult(newInfo);
    }
}

public class GroundGeneratorResult : Regenerator<GroundGeneratorInfo>
    {
        [SerializeField] GroundGeneratorInfo Result;

        public override bool UpdateResult(GroundGeneratorInfo info)
        {
            // Stores a copy rather than the caller's info, so later edits to info still show up as
            // differences.
            if (!info.Equals(Result))
            {
                Result = info.Clone();
                return true;

            }

            return false;
        }
    }

}
