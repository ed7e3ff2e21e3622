// Stand-in for ZGLib.Legacy.ZBiDictionary, a two-way dictionary, with the members that
// FacebookShareModel calls: pairs are added left to right, the rights are listed in the order
// they were added, and a right gives back its left. A left or a right added twice throws, as a
// Dictionary key does.
using System;
using System.Collections.Generic;

namespace ZGLib.Legacy
{
	public class ZBiDictionary<TLeft, TRight>
	{
		readonly Dictionary<TLeft, TRight> _leftToRight = new Dictionary<TLeft, TRight>();
		readonly Dictionary<TRight, TLeft> _rightToLeft = new Dictionary<TRight, TLeft>();
		readonly List<TRight> _rights = new List<TRight>();

		public void Add(TLeft left, TRight right)
		{
			if (_leftToRight.ContainsKey(left) || _rightToLeft.ContainsKey(right))
				throw new ArgumentException("An item with the same key has already been added.");
			_rightToLeft.Add(right, left);
			_leftToRight.Add(left, right);
			_rights.Add(right);
		}

		public bool ContainsValue(TRight right)
		{
			return _rightToLeft.ContainsKey(right);
		}

		/// <summary>The left paired with this right.</summary>
		public TLeft this[TRight right]
		{
			get { return _rightToLeft[right]; }
		}

		public IEnumerable<TRight> GetRights()
		{
			return _rights.ToArray();
		}
	}
}
