using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Unlight.Models;

/// <summary>
/// アバタークローゼット画面。
/// Shows the parts the avatar wears; a change sent to the lobby server shows once it is accepted.
/// </summary>
public class AvatarClosetController : BaseController
{
    private static AvatarClosetController instance;

    /// <summary>
    /// The names of the parts worn.
    /// </summary>
    [SerializeField]
    private Text equipedParts;

    public static AvatarClosetController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
    }

    new void Start()
    {
        base.Start();
        ShowEquipedParts();
    }

    /// <summary>
    /// The lobby server accepted the change (the avatar's parts are already updated).
    /// </summary>
    public void ChangeAvatarPartSucc(int[] equipedInvIds)
    {
        ShowEquipedParts();
    }

    private void ShowEquipedParts()
    {
        List<string> names = new List<string>();
        foreach (AvatarPart p in Player.Instance.Avatar.GetEquipedParts())
        {
            names.Add(p.Name);
        }
        equipedParts.text = string.Join(", ", names.ToArray());
    }
}
