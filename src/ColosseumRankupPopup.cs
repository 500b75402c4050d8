/*
 * Result popup variant whose Show keeps the base fade-in unchanged.
 */
using ColosseumData;
using UnityEngine;

public class ColosseumRankupPopup : ColosseumResultPopup {
  public override void Show(object param = null) {
    base.Show(param);
  }
}
