/*
 * Holds a spark: the grid at its centre, the finder's spid and name, and a list of Effect entries,
 * each one a grid's change of status. Effect parses the grid, sts, newsts and opt keys. A missing
 * newsts becomes UNDEFINED, and convertGridData then falls back to the grid's current state in
 * LinkFieldData. getCenter and GetEffectData build dictionaries of string values and pass them
 * through the same Effect constructor, so all parsing stays in one place. Grid numbers are 1-based
 * and index gridItemDataList at gridNo - 1.
 */
using System.Linq;
using System.Collections.Generic;

namespace LinkField
{
	/// <summary>
	/// リンクフィールド火花
	/// </summary>
	internal class Spark
	{
		/// <summary>
		/// 火花の番号
		/// </summary>
		internal int fieldNo { get; private set; }
		/// <summary>
		/// 火花の中央となったグリッドNo
		/// </summary>
		internal int gridNo { get; private set; }
		/// <summary>
		/// みつけたユーザーのspid
		/// </summary>
		internal int spid { get; private set; }
		/// <summary>
		/// みつけたユーザー名
		/// </summary>
		internal string hitUserName { get; private set; }
		/// <summary>
		/// 火花が通過したグリッド範囲
		/// </summary>
		internal Effect[] sparkRange{ get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="data"></param>
		internal Spark(IDictionary<string, object> data, int fieldNo)
		{
			// fieldNo comes from the caller, not from the dictionary.
			this.fieldNo = fieldNo;

			object obj;
			if (data.TryGetValue("grid", out obj))
			{
				gridNo = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("spid", out obj))
			{
				spid = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				hitUserName = obj.ToString();
			}
			if (data.TryGetValue("efct", out obj))
			{
				// "efct" must be an object[] of dictionaries. sparkRange stays null when the key
				// is absent.
				sparkRange = (obj as object[]).Select(o => new Effect(o as IDictionary<string, object>)).ToArray();
			}
		}

		/// <summary>
		/// 火花の中央となったグリッドの更新データ
		/// </summary>
		internal Effect getCenter()
		{
			// Values are stored as strings because Effect reads them with ToString and int.Parse.
			// For example, gridNo 12 and spid 345 give an Effect with grid 12, old status 0, new
			// status 10 and opt "345".
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("grid", this.gridNo.ToString());
			data.Add("sts", 0.ToString());
			data.Add("newsts", 10.ToString());
			data.Add("opt", this.spid.ToString());
			return new Effect(data);
		}

		/// <summary>
		/// リンクフィールドの火花によるエフェクトデータ
		/// </summary>
		internal class Effect
		{
			/// <summary>
			/// 更新が発生したグリッド番号
			/// </summary>
			internal int gridNo{ get; private set; }
			/// <summary>
			/// 更新前のステータス
			/// </summary>
			internal Grid.STATUS oldStatus{ get; private set; }
			/// <summary>
			/// 更新後のステータス
			/// </summary>
			internal Grid.STATUS newStatus{ get; private set; }
			/// <summary>
			/// 更新後のオプション
			/// </summary>
			internal string newStatusOpt{ get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="data"></param>
			internal Effect(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("grid", out obj))
				{
					gridNo = int.Parse(obj.ToString());
				}
				if (data.TryGetValue("sts", out obj))
				{
					oldStatus = (Grid.STATUS)int.Parse(obj.ToString());
				}
				if (data.TryGetValue("newsts", out obj))
				{
					newStatus = (Grid.STATUS)int.Parse(obj.ToString());
				}
				else
				{
					// UNDEFINED marks "no new status given", and convertGridData tests for exactly
					// this value.
					newStatus = Grid.STATUS.UNDEFINED;
				}
				if (data.TryGetValue("opt", out obj))
				{
					newStatusOpt = obj.ToString();
				}
			}

			/// <summary>
			/// 更新のうけ側のデータ
			/// </summary>
			/// <returns>The grid data.</returns>
			/// <param name="data">Data.</param>
			internal Grid convertGridData(LinkFieldData data)
			{
				Dictionary<string, object> dic = new Dictionary<string, object>();
				dic.Add("atk", 0.ToString());	//増えたり健闘するグリッドは基本攻撃できない
				// If a new status is known, it is used together with its option, which is null
				// when "opt" was missing. Otherwise the current grid is copied: gridNo 5 reads
				// index 4, so gridNo must be between 1 and the list length.
				if (newStatus != Grid.STATUS.UNDEFINED)
				{
					dic.Add("sts", ((int)newStatus).ToString());
					dic.Add("opt", newStatusOpt);
				}
				else
				{
					Grid grid = data.status.gridItemDataList[gridNo - 1];
					dic.Add("sts", ((int)grid.status).ToString());
					dic.Add("opt", grid.opt);
				}
				return new Grid(dic);
			}

			/// <summary>
			/// Describes an existing grid as an effect with old status 0 and its current status as
			/// the new one. gridNo must be a valid 1-based number.
			/// </summary>
			internal static Effect GetEffectData(int gridNo, LinkFieldData data)
			{
				Dictionary<string, object> dic = new Dictionary<string, object>();
				dic.Add("grid", gridNo.ToString());

				Grid grid = data.status.gridItemDataList[gridNo - 1];
				dic.Add("sts", 0.ToString());
				dic.Add("newsts", ((int)grid.status).ToString());
				dic.Add("opt", grid.opt.ToString());

				return new Effect(dic);
			}
		}
	}
}
