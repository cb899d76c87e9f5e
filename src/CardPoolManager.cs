using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out card views and damage numbers; a damage number given back is reused before a new one
/// is made.
/// </summary>
public class CardPoolManager : MonoBehaviour
{
    private static CardPoolManager instance;
    public static CardPoolManager Instance { get { return instance; } }

    [SerializeField]
    private Card cardPrefab;
    [SerializeField]
    private DamageNum damagePrefab;

    private readonly Stack<DamageNum> freeDamages = new Stack<DamageNum>();

    void Awake()
    {
        instance = this;
    }

    public Card GetFreeCard()
    {
        var card = Instantiate(cardPrefab, transform);
        card.gameObject.SetActive(true);
        return card;
    }

    /// <summary>
    /// The number sits under this object; while showing, DamageNum lifts itself to this object's parent.
    /// </summary>
    public DamageNum GetFreeDamage()
    {
        var d = freeDamages.Count > 0 ? freeDamages.Pop() : Instantiate(damagePrefab, transform);
        d.gameObject.SetActive(true);
        return d;
    }

    public void RestitutionDamage(DamageNum d)
    {
        d.transform.SetParent(transform, false);
        d.gameObject.SetActive(false);
        freeDamages.Push(d);
    }
}
