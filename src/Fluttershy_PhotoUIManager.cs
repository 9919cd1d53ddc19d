/*
 * Subclasses PhotoUIManager without adding or overriding any members.
 */
using UnityEngine;
using DG.Tweening;

public class Fluttershy_PhotoUIManager : PhotoUIManager
{
}
