/*
 * A colored layer bubble that flips between on and off at each turn end. Its board registration
 * moves with it, to layer 0 when on and to layer 1 when off. The collider follows the on state at
 * each turn start. A bubble landing in its cell removes it from the board and returns it to the
 * pool. The on state and the layer are saved together and restored in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class VanishingBubble : ColoredBubble, IHandleTurnStart, IHandleTurnEnd, IHandleBubbleLanded
    {
        public const int onLayer = 0;
        public const int offLayer = 1;

        private bool m_isOn;

        public override bool isLayer { get { return true; } }

        public override int layer
        {
            get { return base.layer; }
            protected set
            {
                int oldLayer = base.layer;
                base.layer = value;
                // The cell moves only if the board still holds this bubble at the old layer. For
                // example, turning off moves it from GetCell(col, row, 0) to layer 1.
                if (oldLayer != base.layer && board != null && board.GetCell(col, row, oldLayer) as VanishingBubble == this)
                {
                    board.RemoveCell(col, row, oldLayer);
                    board.SetCell(col, row, this, base.layer);
                }
            }
        }

        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                m_isOn = value;
                layer = m_isOn ? onLayer : offLayer;
                if(bubbleArt)
                {
                    Animator animator = bubbleArt.GetComponent<Animator>();
                    if(animator)
                    {
                        animator.SetBool("IsOn", m_isOn);
                    }
                }
            }
        }

        public virtual void OnTurnEnd()
        {
            if (isDropped || isScheduledToPop || isPopped)
            {
                return;
            }
            isOn = !isOn;
        }

        public virtual void OnTurnStart()
        {
            // The collider is refreshed at turn start, so a toggle made at turn end only affects
            // collisions from the next turn on.
            collider2d.enabled = isOn;
        }

        public virtual void OnBubbleLanded(IBubble bubble)
        {
            if (bubble.col == col && bubble.row == row)
            {
                // The bubble is removed from its current layer, which is 1 if it was off when the
                // other bubble landed.
                board.RemoveCell(col, row, layer);
                PoolManager.PoolObject(this);
            }
        }

        public override void Load(Dictionary<string, object> saveData)
        {
            base.Load(saveData);
            isOn = (bool)saveData["isOn"];
            // Setting isOn has already chosen a layer; the saved layer is applied afterwards and
            // wins if the two differ.
            layer = System.Convert.ToInt32(saveData["layer"]);
        }

        public override Dictionary<string, object> GetSaveData()
        {
            Dictionary<string, object> saveData = base.GetSaveData();
            saveData.Add("isOn", isOn);
            saveData.Add("layer", layer);
            return saveData;
        }

        protected override void SetArt(GameObject artPrefab, Transform artPlacement)
        {
            base.SetArt(artPrefab, artPlacement);
            if (bubbleArt)
            {
                Animator animator = bubbleArt.GetComponent<Animator>();
                if (animator)
                {
                    animator.SetBool("IsOn", m_isOn);
                }
            }
        }
    }
}
