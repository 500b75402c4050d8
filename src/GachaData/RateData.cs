///<summary>
///ガチャデータ
///</summary>

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GachaData {
	///<summary>
	/// 提供割合
	///</summary>
	public class RateData {

		public string rate = string.Empty; //確率
		public bool up = false;

		/// <summary>
		/// rate stays as the raw string. up is true only for the value 1, so 2 reads as false.
		/// Missing keys keep their defaults.
		/// </summary>
		public RateData(IDictionary<string, object> data) {
			object value;
			if (data.TryGetValue("rate", out value)) {
				rate = value.ToString();
			}
			if (data.TryGetValue("up", out value)) {
				up = int.Parse(value.ToString()) == 1;
			}
		}
	}
}
