using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// シーンコントローラーの基底クラス。
/// Other threads queue work on Commands; Update runs the queue on the main thread and clears it.
/// </summary>
public class BaseController : MonoBehaviour
{
    /// <summary>
    /// TimeOutCheckが時間切れとする秒数
    /// </summary>
    [SerializeField]
    protected float timeOut = 30.0f;

    /// <summary>
    /// Seconds counted by TimeOutCheck since the wait step began; a step that succeeds resets it.
    /// </summary>
    protected float timeoutCounter = 0f;

    /// <summary>
    /// キャッシュしたtransform
    /// </summary>
    protected Transform trans;

    private readonly object commandsLock = new object();
    private Action commands;
    private readonly List<Tween> tweens = new List<Tween>();

    /// <summary>
    /// メインスレッドで実行するコマンド
    /// </summary>
    public event Action Commands
    {
        add { lock (commandsLock) { commands += value; } }
        remove { lock (commandsLock) { commands -= value; } }
    }

    protected void Start()
    {
        trans = transform;
    }

    protected void Update()
    {
        Action cmds;
        lock (commandsLock)
        {
            cmds = commands;
            commands = null;
        }
        if (cmds != null)
        {
            cmds();
        }
    }

    /// <summary>
    /// Counts one second per call (the wait loops poll about once a second); once timeoutCounter
    /// reaches timeOut it resets, calls DoTimeOut and returns true.
    /// </summary>
    protected bool TimeOutCheck()
    {
        timeoutCounter += 1.0f;
        if (timeoutCounter < timeOut)
        {
            return false;
        }
        timeoutCounter = 0f;
        DoTimeOut();
        return true;
    }

    protected virtual void DoTimeOut()
    {
    }

    /// <summary>
    /// このコントローラーの演出に加える。破棄時にまとめて止める。
    /// </summary>
    public void JoinTween(Tween t)
    {
        tweens.Add(t);
    }

    protected void OnDestroy()
    {
        foreach (Tween t in tweens)
        {
            t.Kill();
        }
    }
}
