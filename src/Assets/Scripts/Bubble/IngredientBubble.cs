/*
 * This is a colored bubble that also carries an ingredient type. It saves that type under the
 * "ingredientType" key and pushes it to its IngredientBubbleArt. The art is updated both when the
 * type changes and whenever the art is created, so either order of loading and art creation ends
 * with the art showing the current type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class IngredientBubble : ColoredBubble
    {
        private IngredientType m_ingredientType;
        public IngredientType ingredientType
        {
            get
            {
                return m_ingredientType;
            }
            set
            {
                // The art is updated only on a real change and only when the art already exists;
                // otherwise SetArt applies the type later.
                var oldValue = m_ingredientType;
                m_ingredientType = value;

                if(oldValue != m_ingredientType)
                {
                    if(art)
                    {
                        art.SetIngredient(ingredientType);
                    }
                }
            }
        }

        public GameObject artPrefab;
        IngredientBubbleArt art;

        public override bool isLayer
        {
            get
            {
                return true;
            }
        }

        public override void Load(Dictionary<string, object> saveData)
        {
            base.Load(saveData);

            // Convert.ToInt32 accepts the stored value whether it comes back as the enum or as a
            // boxed number; a missing key throws from the dictionary indexer.
            ingredientType = (IngredientType) Convert.ToInt32(saveData["ingredientType"]);
        }

        public override Dictionary<string, object> GetSaveData ()
        {
            var saveData = base.GetSaveData ();
            saveData.Add("ingredientType", ingredientType);
            return saveData;
        }

        protected override void SetArt(GameObject artPrefab, Transform artPlacement)
        {
            base.SetArt(artPrefab, artPlacement);

            if(bubbleArt != null)
            {
                // The art component is cached, so later type changes reach it through the setter.
                art = bubbleArt.GetComponent<IngredientBubbleArt>();
                art.SetIngredient(ingredientType);
            }
        }
    }
}
