// Stands in for Ether.WeightedSelector (kinetiq): weighted random choice, called members only.
using System;
using System.Collections.Generic;

namespace Ether.WeightedSelector
{
	public class WeightedItem<T>
	{
		public T Value;
		public int Weight;

		public WeightedItem(T value, int weight)
		{
			Value = value;
			Weight = weight;
		}
	}

	public class WeightedSelector<T>
	{
		readonly List<WeightedItem<T>> items = new List<WeightedItem<T>>();

		// Items with weight <= 0 are dropped here, as the library's default DropZeroWeightItems does.
		public void Add(IEnumerable<WeightedItem<T>> newItems)
		{
			foreach (var item in newItems)
				if (item.Weight > 0)
					items.Add(item);
		}

		// Weights are read at Select time; throws when nothing can be chosen.
		public T Select()
		{
			long total = 0;
			foreach (var item in items)
				total += Math.Max(item.Weight, 0);
			if (total <= 0)
				throw new InvalidOperationException("There were no items to select from.");
			long roll = Random.Shared.NextInt64(total);
			foreach (var item in items)
			{
				roll -= Math.Max(item.Weight, 0);
				if (roll < 0)
					return item.Value;
			}
			throw new InvalidOperationException("There were no items to select from.");
		}
	}
}
