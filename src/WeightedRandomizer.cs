using System.Collections.Generic;
using UnityEngine;

// Picks block types for new blocks by their spawn weights.
public static class WeightedRandomizer
{
	public static Dictionary<int, int> weightCalculation(int t1, int t2, int t3, int t4, int t5)
	{
		return weights(t1, t2, t3, t4, t5);
	}

	public static Dictionary<int, int> weightCalculationMore(int t1, int t2, int t3, int t4, int t5, int t6, int t7, int t8, int t9, int t10, int t11, int t12)
	{
		return weights(t1, t2, t3, t4, t5, t6, t7, t8, t9, t10, t11, t12);
	}

	// Type i+1 gets values[i]. When no value is above 0 they are percentages (0 the normal share,
	// -100 never spawns); otherwise they are the weights themselves (2048, 1024, ...; 0 never spawns).
	static Dictionary<int, int> weights(params int[] values)
	{
		bool percentages = true;
		foreach (int value in values) {
			percentages &= value <= 0;
		}
		Dictionary<int, int> dict = new Dictionary<int, int>();
		for (int i = 0; i < values.Length; i++) {
			dict.Add(i + 1, Mathf.Max(0, (percentages ? 100 : 0) + values[i]));
		}
		return dict;
	}

	public static WeightedRandomizer<T> From<T>(Dictionary<T, int> spawnRate)
	{
		return new WeightedRandomizer<T>(spawnRate);
	}
}

public class WeightedRandomizer<T>
{
	Dictionary<T, int> weights;

	public WeightedRandomizer(Dictionary<T, int> weights)
	{
		this.weights = weights;
	}

	// A key with probability weight / total; keys of weight 0 or less are never taken.
	public T TakeOne()
	{
		int total = 0;
		foreach (KeyValuePair<T, int> pair in weights) {
			total += Mathf.Max(0, pair.Value);
		}
		int pick = Random.Range(0, total);
		foreach (KeyValuePair<T, int> pair in weights) {
			if (pair.Value > 0 && (pick -= pair.Value) < 0) {
				return pair.Key;
			}
		}
		return default(T);
	}
}
