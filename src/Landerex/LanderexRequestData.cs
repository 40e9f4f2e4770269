/*
 * Holds the tag lists sent in Get and Set requests. LanderexGetRequest keeps its own list of tag
 * IDs. LanderexSetRequest keeps per-tag setting payloads, which LanderexSetData serializes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garlatix.Landerex
{
	public class LanderexGetRequest
	{
		private List<LanderexTagsId> _tagsList;

		public int Count
		{
			get { return (_tagsList == null) ? 0 : _tagsList.Count; }
		}

		public IList<LanderexTagsId> TagsIdList
		{
			// Returns a fresh copy on each call, so edits to the result leave the request
			// unchanged.
			get { return new List<LanderexTagsId>(_tagsList); }
		}

		public LanderexGetRequest(IList<LanderexTagsId> tagsList)
		{
			if (tagsList != null)
			{
				this._tagsList = new List<LanderexTagsId>(tagsList);
			}
			else
			{
				this._tagsList = new List<LanderexTagsId>();
			}
		}

		private LanderexGetRequest()
		{
		}

		public void Clear()
		{
			if (_tagsList != null)
			{
				this._tagsList.Clear();
			}
		}

		public void Add(LanderexTagsId tagsId)
		{
			if (this._tagsList == null)
			{
				this._tagsList = new List<LanderexTagsId>();
			}

			// Duplicates are judged by the packed TagsData value, not by object identity, so a
			// second object with the same tag and ifIndex is ignored.
			if (this._tagsList.All(tag => tag.TagsData != tagsId.TagsData))
			{
				this._tagsList.Add(tagsId);
			}
		}

		public void Remove(LanderexTagsId tagsId)
		{
			if (_tagsList != null)
			{
				var tags = _tagsList.Find(t => t.TagsData == tagsId.TagsData);

				if (tags != null)
				{
					_tagsList.Remove(tags);
				}
			}
		}
	}

	public class LanderexSetRequest
	{
		private List<LanderexSetData> _setData;

		public IList<LanderexSetData> SetDataList
		{
			get { return _setData; }
		}

		public int Count
		{
			get { return (_setData == null) ? 0 : _setData.Count; }
		}

		/// <summary>
		/// A null sequence leaves _setData null; SetDataList then returns null while Count returns
		/// 0.
		/// </summary>
		public LanderexSetRequest(IEnumerable<LanderexSetData> setData)
		{
			if (setData != null)
			{
				this._setData = new List<LanderexSetData>(setData);
			}
		}
	}
}
