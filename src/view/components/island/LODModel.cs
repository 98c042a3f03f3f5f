/*
 * Shows or hides child objects named "knobs" or "knobsTrans" by level of detail. Init runs once,
 * from Start or from an earlier caller. It collects those children, including inactive ones, and
 * hides them. SetLODState then leaves them active only when the new state is HIGH, so their final
 * visibility follows the state passed in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace view.components.island
{
    public class LODModel : MonoBehaviour
    {
        public const int HIGH = 0;
        public const int LOW = 1;

        public Transform[] knoblist;
        public GameObject high;
        public int LODState;

        private Dictionary<int, Renderer[]> renderers = new Dictionary<int, Renderer[]>();
        private bool isInit;

        public void Start()
        {
            Init();
        }
        public void Init()
        {
            // This guard lets callers run Init before Start without collecting knobs twice or
            // adding the HIGH key again, which Dictionary.Add would reject.
            if (isInit) return;
            isInit = true;

            // With no high object assigned, an empty GameObject with a MeshRenderer is created so
            // the renderer lookups have a target.
            if (high == null)
            {
                high = new GameObject();
                high.AddComponent<MeshRenderer>();
            }

            List<Transform> knobs = new List<Transform>();
            Transform[] transforms = GetComponentsInChildren<Transform>(true);
            foreach (Transform trans in transforms)
            {
                if (trans.name == "knobs" || trans.name == "knobsTrans")
                { knobs.Add(trans); }
            }

            knoblist = knobs.ToArray();

            renderers.Add(HIGH, high.GetComponentsInChildren<Renderer>());
            SetStateActive(LOW, false);
        }

        public void SetLODState(int state)
        {
            // Refreshes the cached high renderers on every call, even when the state is unchanged.
            renderers[HIGH] = high.GetComponentsInChildren<Renderer>();

            if (state != LODState)
            {
                SetStateActive(LODState, false);
                LODState = state;
                SetStateActive(LODState, true);
            }
        }

        private void SetStateActive(int state, bool enabled)
        {
            foreach (Transform transform in knoblist)
            {
                transform.gameObject.SetActive(state == HIGH? true : false);
            }
        }
    }
}
