/*
 * A character icon with an added label for showing a count.
 */
using UnityEngine;

public class SellIcon : CharacterIconBase
{
    [SerializeField]
    public UILabel countLabel;
}
