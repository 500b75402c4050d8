/*
 * Fills a fixed row of icons, one per Add call, and returns true once every icon is used: with
 * three icons the third call returns true. A further call indexes past the list and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillCharContainer : MonoBehaviour {
  [SerializeField] private List<CharacterIconBase> icons = new List<CharacterIconBase>();
  private int current = 0;

  public bool Add(SkillDetailData.Char data, CharacterIconAsset iconAsset, CharacterIconBase.OnClickCallback callback) {
    bool isFull = false;
    icons[current].gameObject.SetActive(true);
    icons[current].Init(data, iconAsset);
    icons[current].onClickCallback = callback;
    current++;
    isFull = icons.Count <= current;
    return isFull;
  }
}
