using UnityEngine;

namespace view.components.island
{
    /// <summary>
    /// Play area defined by a BoxCollider on this object. Awake throws if the collider is any other
    /// type, because the cast below gives null.
    /// </summary>
    public class IslandArea : MonoBehaviour
    {
        private Vector3 _minBoundsCenter;
        private Vector2 _minBounds;
        public string id;

        //rects stored in local space which is faster to compare
        private Vector3 localBoundsMin;
        private Vector3 localBoundsMax;

        private Plane basePlane;

        public Vector3 center
        {
            get { return _minBoundsCenter; }
        }

        /// <summary>
        /// Initialize the area by calculating the bounds of the area and separating the smallest and biggest bounds that could fit into this area
        /// </summary>
        private void Awake()
        {
            // Copied once in Awake, so center does not follow later moves of the area.
            _minBoundsCenter = new Vector3(collider.bounds.center.x,
                                           collider.bounds.center.y,
                                           collider.bounds.center.z);

            // Half-widths on X and Z: a box 10 units wide gives 5.
            _minBounds = new Vector2(collider.bounds.extents.x, collider.bounds.extents.z);

            BoxCollider col = collider as BoxCollider;
            // Corners are in the collider's local space, so RestrictPosition also clamps correctly
            // for rotated areas.
            localBoundsMin = col.center - col.size/2;
            localBoundsMax = col.center + col.size/2;

            //find all microbuilds in this area
            BuildSlot[] innerSlots = GetComponentsInChildren<BuildSlot>();
            foreach (BuildSlot buildslot in innerSlots)
            {
                buildslot.islandArea = this;
            }

            //init plane
            basePlane = new Plane(Vector3.up, collider.bounds.center);
        }

        //CHECK POINT SPATIAL - XZ
        public bool IsPointInsideArea(Vector3 pos)
        {
            BoxCollider col = collider as BoxCollider;
            // Collider.Raycast misses when the ray starts inside the collider, so no hit means pos
            // is inside. A point exactly at the center gives a zero-length ray and also counts as
            // inside.
            Vector3 direction = col.bounds.center - pos;

            RaycastHit hit;
            return !col.Raycast(new Ray(pos, direction), out hit, direction.magnitude);
        }

        //HELPER- LOCATION IN BASEPLANE
        public Vector3 GetBasePlanePos(Ray ray)
        {
            float dist;
            // Fails for rays parallel to the horizontal plane or pointing away from it.
            if (basePlane.Raycast(ray, out dist))
            {
                return ray.GetPoint(dist);
            }
            return collider.bounds.center; //(return arbitrary point inside area)
        }


        /// <summary>
        ///  Clamps the position to the bounds of this area
        /// </summary>
        public Vector3 RestrictPosition(Vector3 position, bool isLocal)
        {
            Vector3 localPos = isLocal ? position : transform.InverseTransformPoint(position);
            // Clamped per axis in local space: a local x of 7 with a max of 5 becomes 5.
            localPos.x = Mathf.Clamp(localPos.x, localBoundsMin.x, localBoundsMax.x);
            localPos.y = Mathf.Clamp(localPos.y, localBoundsMin.y, localBoundsMax.y);
            localPos.z = Mathf.Clamp(localPos.z, localBoundsMin.z, localBoundsMax.z);

            return isLocal ? localPos : transform.TransformPoint(localPos);
        }


        public Vector3 GetRandomPosition()
        {
            BoxCollider col = collider as BoxCollider;
            //random position in local space
            Vector3 pos = col.size / 2;
            // Each factor lies in [-1, 1], so a half-size of 2 gives an offset from -2 to 2 around
            // the center.
            pos.x *= 1 - Random.value * 2;
            pos.y *= 1 - Random.value * 2;
            pos.z *= 1 - Random.value * 2;
            pos = pos + col.center;
            return transform.TransformPoint(pos);
        }
    }
}
