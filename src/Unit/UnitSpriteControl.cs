using UnityEngine;
using System;

[Serializable]
public class AnimInfo
{
    public string animName = "Invalid";
    public bool isInterruptable = false;
    public bool isLooping = false;
    public float animLen = 0;
    public float animStartTime = 0;
}	

	public class UnitSpriteControl : MonoBehaviour
    {
        public enum AnimId
        {
            UnitAnim_Idle,
            UnitAnim_Walking,
            UnitAnim_Attacking,
            UnitAnim_Spawning
        }

        public AnimInfo[] animInfo;
        public Animator animator;
        public SpriteRenderer sprite;
        public Transform spriteTrans;
        public Transform spriteScaleModifier;

        private AnimId curAnim;
        private Unit unit;
        private GameObject spriteObj;
        private Transform mTransform;

        private Vector3 invertedSpriteScale;
        private Vector3 baseSpriteScale;

        bool lookDirLocked = false;
        public void LockLookDir(bool locked)
        {
            lookDirLocked = locked;
        }

        void Awake()
        {
            unit = GetComponent<Unit>();
            spriteObj = sprite.gameObject;

            invertedSpriteScale = new Vector3(-1,1,1);
            baseSpriteScale = new Vector3(1,1,1);
        }

        /// <summary>
        /// Set the movement state to moving or stopped.
        /// </summary>
        /// <param name="move">If set to <c>true</c> move.</param>
        public void SetMoving(bool move)
        {
            animator.SetBool("Moving", move);
            if (move)
            {
                animator.SetBool("Attacking", false);
                curAnim = AnimId.UnitAnim_Walking;
                animInfo[(int)AnimId.UnitAnim_Walking].animStartTime = Time.time;
            }
            else
            {
                curAnim = AnimId.UnitAnim_Idle;
                animInfo[(int)AnimId.UnitAnim_Idle].animStartTime = Time.time;
            }
        }

        public void SetSpawning(bool spawning)
        {
            animator.SetBool("Attacking", false);
            animator.SetBool("Spawning", spawning);
            if (spawning)
            {
                curAnim = AnimId.UnitAnim_Spawning;
                animInfo[(int)AnimId.UnitAnim_Spawning].animStartTime = Time.time;
            }
        }

        /// <summary>
        /// Set unit to attacking and reset to idle after animation completes.
        /// </summary>
        /// <param name="attacking">If set to <c>true</c> attacking.</param>
        public void SetAttacking(bool attacking)
        {
            animator.SetBool("Attacking", attacking);

            if (attacking)
            {
                animator.SetTrigger("Attack");
                curAnim = AnimId.UnitAnim_Attacking;
                animInfo[(int)AnimId.UnitAnim_Attacking].animStartTime = Time.time;
            }
        }

        /// <summary>
        /// Can the sprite controller play a new animation or is it currently in a different state.
        /// </summary>
        /// <returns><c>true</c> if this instance can play new animation; otherwise, <c>false</c>.</returns>
        public bool CanPlayNewAnim()
        {
            bool canPlay = false;

            if (animInfo[(int)curAnim].isInterruptable || !animInfo[(int)curAnim].isLooping && animInfo[(int)curAnim].animStartTime + animInfo[(int)curAnim].animLen < Time.time)
                canPlay = true;

            return canPlay;
        }

        public void SetShowSprite(bool show)
        {
            spriteObj.SetActive(show);
        }

        /// <summary>
        /// Set the facing direction of the sprite based on a directional vector.
        /// </summary>
        /// <param name="dir">Direction.</param>
        public void LookInDir(Vector3 dir)
        {
            if (lookDirLocked)
                return;

            float dirOfSprite = GetAngleToDir(dir);

            if (dirOfSprite < 180)
                spriteScaleModifier.localScale = baseSpriteScale;
            else
                spriteScaleModifier.localScale = invertedSpriteScale;

            Debug.Log("Unit Dir: " + dirOfSprite);
            animator.SetFloat("Direction", dirOfSprite);
        }

        /// <summary>
        /// Set the facing direction of the sprite based on a point. The sprite will face towards the point.
        /// </summary>
        /// <param name="pos">Position.</param>
        public void LookAtPos(Vector3 pos)
        {
            if (lookDirLocked)
                return;

            float desiredRot = GetAngleToPos(pos);
            if (desiredRot < 180)
                spriteScaleModifier.localScale = baseSpriteScale;
            else
                spriteScaleModifier.localScale = invertedSpriteScale;

            Debug.Log("Unit Dir: " + desiredRot);
            animator.SetFloat("Direction", desiredRot);
        }

        public void SetInvertAnims(bool invert)
        {
            float y = 0;
            if (invert)
                y = 180;
            else
                y = 0;

            spriteTrans.transform.rotation = Quaternion.Euler(new Vector3(0, y, 0));
        }


        /// <summary>
        /// Gets the angle between the sprite's forward vector and the direction to the point.
        /// Sets rotation 180 degrees forward/backwards based on whether the point is to the left of the sprite's forward vector.
        /// </summary>
        /// <returns>The angle to position.</returns>
        /// <param name="pos">Position.</param>
        private float GetAngleToPos(Vector3 pos)
        {
            //FIND ANGLE BETWEEN DIRECTION TO TARGET
            float angle = Vector3.Angle((transform.position - pos).normalized, spriteTrans.forward);

            //WHETHER TO MIRROR IMAGE OR NOT
            bool movingToRight = (Mathf.Abs(spriteTrans.rotation.eulerAngles.y - 180) < 10 ? pos.x > transform.position.x : pos.x < transform.position.x);

            if (movingToRight)
                angle = (180 - angle) + 180;

            //RETURNS ANGLE OF SPRITE BETWEEN 0-360
            return angle;
        }

        /// <summary>
        /// Gets the angle between the sprite's forward vector and the input direction.
        /// Sets rotation 180 degrees forward/backwards based on whether the point is to the left of the sprite's forward vector.
        /// </summary>
        /// <returns>The angle to the direction.</returns>
        /// <param name="dir">Direction.</param>
        private float GetAngleToDir(Vector3 dir)
        {
            dir.Normalize();
            float angle = GetAngleToPos(transform.position + dir * 2);


            return angle;
        }
	
	}
