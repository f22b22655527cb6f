/*
 * Holds a static list of effects, updates them, and on each ApplyEffectBank call fills a queue
 * with the active ones in application order. Initiallize must run first, because it creates both
 * collections and the blank fallback effect. Other methods reset or stop groups of effects chosen
 * by their type.
 */
using System.Collections.Generic;

namespace TheBridge.Effects
{
	internal static class EffectManager
	{
		/// <summary>
		/// Cleared and refilled by ApplyEffectBank, so anything enqueued here by other code is lost
		/// on the next call.
		/// </summary>
		public static System.Collections.Generic.Queue<CustomEffect> Effects;
		public static System.Collections.Generic.List<CustomEffect> EffectBank;
		public static CustomEffect BlankEffect;
		public static void ClearNonSharedEffects()
		{
			// Walks backwards so that RemoveAt does not skip the element after a removed one;
			// backtrack effects stay in the bank but are stopped with their blur zeroed.
			for (int index = EffectBank.Count - 1; index >= 0; index--)
			{
				BacktrackEffect backtrackEffect = EffectBank[index] as BacktrackEffect;
				if (backtrackEffect == null)
				{
					EffectBank.RemoveAt(index);
				}
				else
				{
					backtrackEffect.Stop();
					backtrackEffect.blurFactor = 0f;
				}
			}
		}

		public static void SetAllFactorsToOne()
		{
			for (int i = 0; i < EffectBank.Count; i++)
			{
				EffectBank[i].Factor = 1f;
			}
		}

		public static void ResetAllFactors()
		{
			for (int i = 0; i < EffectBank.Count; i++)
			{
				EffectBank[i].ResetFactor();
			}
		}

		public static void StopBacktrackEffect()
		{
			for (int index = EffectBank.Count - 1; index >= 0; index--)
			{
				BacktrackEffect backtrackEffect = EffectBank[index] as BacktrackEffect;
				if (backtrackEffect != null)
				{
					backtrackEffect.Stop();
					backtrackEffect.blurFactor = 0f;
				}
			}
		}

		public static void StopAllBulgEffects()
		{
			for (int index = EffectBank.Count - 1; index >= 0; index--)
			{
				BulgEffect bulgEffect = EffectBank[index] as BulgEffect;
				if (bulgEffect != null)
				{
					bulgEffect.Factor = 0f;
				}
			}
		}

		public static void Initiallize()
		{
			BlankEffect = new CustomEffect(EffectType.Blank);
			Effects = new System.Collections.Generic.Queue<CustomEffect>();
			EffectBank = new System.Collections.Generic.List<CustomEffect>();
		}

		public static void Update()
		{
			for (int i = 0; i < EffectBank.Count; i++)
			{
				EffectBank[i].Update();
			}
		}

		public static void ApplyEffectBank()
		{
			Effects.Clear();
			// Only active effects count here. For example, active effects [Blank, X,
			// NegativeRegion] give the queue NegativeRegion, X, Blank, while [NegativeRegion,
			// Blank] keeps its order.
			bool reverseOrder = false;
			bool blankFound = false;
			for (int i = 0; i < EffectBank.Count; i++)
			{
				CustomEffect customEffect = EffectBank[i];
				if (customEffect.IsActive())
				{
					if (customEffect.EffectType == EffectType.Blank)
					{
						blankFound = true;
					}
					else if (blankFound && (customEffect.EffectType == EffectType.NegativeRegion || customEffect.EffectType == EffectType.NegativeRegionForDark))
					{
						reverseOrder = true;
						break;
					}
				}
			}
			if (!reverseOrder)
			{
				for (int j = 0; j < EffectBank.Count; j++)
				{
					CustomEffect customEffect2 = EffectBank[j];
					if (customEffect2.IsActive())
					{
						Effects.Enqueue(customEffect2);
					}
				}
			}
			else
			{
				for (int k = EffectBank.Count - 1; k >= 0; k--)
				{
					if (EffectBank[k].IsActive())
					{
						Effects.Enqueue(EffectBank[k]);
					}
				}
			}
			// With no active effect, the queue still holds BlankEffect, so readers always get at
			// least one item.
			if (Effects.Count == 0)
			{
				Effects.Enqueue(BlankEffect);
			}
		}
	}
}
