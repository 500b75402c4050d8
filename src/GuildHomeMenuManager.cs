/*
 * Empty MonoBehaviour: its Start and Update methods do nothing.
 */
using UnityEngine;
using Commons;

public class GuildHomeMenuManager : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
