using UnityEngine;

/// <summary>
/// Marks the members' level view of the popups; nothing of it is used yet.
/// </summary>
public class MemberLevelController : MonoBehaviour
{
}
