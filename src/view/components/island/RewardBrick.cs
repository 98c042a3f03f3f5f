/*
 * Spins a brick about its local up axis at a random speed, and numbers each instance from a shared
 * static counter. DebugClick builds a down click input at the brick's screen position and passes
 * it to the scene's Island.
 */
using System;
using utils;
using UnityEngine;

namespace view.components.island
{
    public class RewardBrick : MonoBehaviour
    {
        public static int ID = 0;

        public int id;
        public float rotateSpeed;
        public bool hasBeenCollected;

        public RewardBrick()
            : base()
        {

        }

        public void Awake()
        {
            // The int overload excludes its maximum, so the speed is 100 to 199 degrees per
            // second.
            rotateSpeed = UnityEngine.Random.Range(100, 200);
            this.id = ID++;
        }

        public void Update()
        {
            transform.Rotate(Vector3.up, rotateSpeed * Time.deltaTime);
        }

        public void DebugClick()
        {
            if (Camera.main == null)
            {
                return;
            }

            Island island = GameObject.FindObjectOfType<Island>();
            model.vo.InputVO inputVO = new model.vo.InputVO();
            inputVO.onDown = true;
            inputVO.type = model.vo.InputVO.INPUT_TYPE.CLICK;
            // Island is not null-checked.
            inputVO.position = Camera.main.WorldToScreenPoint(transform.position);
            island.HandleInput(inputVO);
        }
    }
}
