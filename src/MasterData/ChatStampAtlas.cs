/*
 * Holds one chat stamp master row: the name, the atlas number and the height, read from a
 * dictionary. Missing keys keep their defaults, and int.Parse throws on non-numeric values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MasterData {

	public class ChatStampAtlas : Base {

		public ChatStampAtlas() {
		}

		public string name {
			get;
			protected set;
		}
		public int atlas {
			get;
			protected set;
		}
		public int height {
			get;
			protected set;
		}

		public override void Init(IDictionary<string, object> data) {
			if (data == null) {
				return;
			}

			Object obj;

			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}

			if (data.TryGetValue("atlas", out obj)) {
				atlas = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("height", out obj)) {
				height = int.Parse(obj.ToString());
			}
		}

	}
}
