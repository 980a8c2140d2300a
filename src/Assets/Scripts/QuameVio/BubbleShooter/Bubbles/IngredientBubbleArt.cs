/*
 * Shows an ingredient's sprite. The first SetIngredient builds a lookup from the serialized
 * type-sprite pairs, and each call puts the matching sprite on the renderer. A type missing from
 * the pairs throws KeyNotFoundException, and a repeated type throws while the table is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuameVio.BubbleShooter
{
	public class IngredientBubbleArt : BubbleArtPoolable
	{
		public SpriteRenderer ingredientSprite;

		public IngredientSpritePair[] ingredientSpritePairs;

		private Dictionary<IngredientType, Sprite> m_ingredientSpriteTable;

		private Dictionary<IngredientType, Sprite> ingredientSpriteTable
		{
			get {
				if (m_ingredientSpriteTable == null) {
					m_ingredientSpriteTable = new Dictionary<IngredientType, Sprite>();
					foreach (var spritePair in ingredientSpritePairs) {
						m_ingredientSpriteTable.Add(spritePair.ingredientType, spritePair.sprite);
					}
				}
				return m_ingredientSpriteTable;
			}
		}

		public void SetIngredient(IngredientType ingredientType)
		{
			ingredientSprite.sprite = ingredientSpriteTable[ingredientType];
		}

		[Serializable]
		public struct IngredientSpritePair
		{
			public IngredientType ingredientType;
			public Sprite         sprite;
		}


	}

}
