/*
 * Holds the card list filters in a lazily created shared instance: a name substring plus price and
 * color value lists keyed by FilterType. Filtering applies them in the order name, price, color to
 * entries whose keys are passed to Card.ID. The price and color lists start as the default lists.
 * Filtering skips a filter while its list is still that same default instance, compared by
 * reference.
 */
using Unlight;
using System;
using System.Collections.Generic;
using System.Linq;


public class SegmentDeckTabs
{
    public enum FilterType
    {
        NaN, Price, Color, Name, All
    }
    private static SegmentDeckTabs instance;
    private string searchString;
    private Dictionary<FilterType, List<int>> criteria;
    private readonly List<int> defaultPriceCriteria = new List<int>()
    {
        1,
        2,
        3,
        4,
        5,
        6,
        7,
        8,
        9
    };
    private readonly List<int> defaultColorCriteria = new List<int>()
    {
        0,
        1,
        2,
        3,
        4,
        5,
    };

    public SegmentDeckTabs()
    {
        searchString = string.Empty;
        criteria = new Dictionary<FilterType, List<int>>();
        criteria[FilterType.Price] = defaultPriceCriteria;
        criteria[FilterType.Color] = defaultColorCriteria;
    }

    public string SearchString
    {
        get { return searchString; }
        set { searchString = value; }
    }

    public static SegmentDeckTabs Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SegmentDeckTabs();
            }
            return instance;
        }
    }

    /// <summary>
    /// Appends newSet and stores a new, deduplicated list for type; a type with no entry gets a
    /// list of newSet as it is.
    /// </summary>
    public void AddCriteria(FilterType type, int[] newSet)
    {
        if (criteria.ContainsKey(type))
        {
            criteria[type].AddRange(newSet);
            criteria[type] = criteria[type].Distinct().ToList();
        }
        else
        {
            List<int> list = new List<int>();
            list.AddRange(newSet);
            criteria[type] = list;
        }
    }

    /// <summary>
    /// Only FilterType.Name is handled; for any other type the string is ignored.
    /// </summary>
    public void AddCriteria(FilterType type, string str)
    {
        if(type == FilterType.Name)
        {
            SearchString = str;
        }

    }

    public void RemoveCriteria(FilterType type, int[] oldSet)
    {
        if (criteria.ContainsKey(type))
        {
            // Removes from a copy: the default list stays whole, and the new instance is what
            // makes Filtering apply that filter.
            criteria[type] = new List<int>(criteria[type]);
            foreach (var old in oldSet)
            {
                criteria[type].RemoveAll(c => c == old);
            }
        }
        else
        {
            // A type with no entry gets an empty list.
            List<int> list = new List<int>();
            criteria[type] = list;
        }
    }

    public List<KeyValuePair<int, List<Unlight.Models.CardInventory>>> Filtering(List<KeyValuePair<int, List<Unlight.Models.CardInventory>>> cards)
    {
        var result = cards;

        // The name filter is a case-sensitive substring match on the card name looked up from each
        // key; an empty SearchString keeps every entry.
        if (SearchString.Length != 0)
        {
            result = cards.FindAll(kv => Unlight.Models.Card.ID(kv.Key).Name.Contains(SearchString));
        }

        //Price
        List<KeyValuePair<int, List<Unlight.Models.CardInventory>>> tmpPrice = new List<KeyValuePair<int, List<Unlight.Models.CardInventory>>>();
        // Indexed directly because the constructor adds the Price and Color keys, so these lookups
        // find an entry.
        if (criteria[FilterType.Price] != defaultPriceCriteria)
        {
            // Results are grouped in criteria order: criteria {3, 5} yields all price 3 entries,
            // then all price 5 ones. An empty non-default list yields no entries.
            foreach (var price in criteria[FilterType.Price])
            {// price index
                tmpPrice.AddRange(
                    result.FindAll(kv => Unlight.Models.Card.ID(kv.Key).Price == price)
                );
            }
            result = tmpPrice;
        }


        //Color
        List<KeyValuePair<int, List<Unlight.Models.CardInventory>>> tmpColor = new List<KeyValuePair<int, List<Unlight.Models.CardInventory>>>();
        // The same rule applies for color, working on the entries kept by the price step.
        if (criteria[FilterType.Color] != defaultColorCriteria)
        {
            foreach (var color in criteria[FilterType.Color])
            {
                tmpColor.AddRange(
                    result.FindAll(kv => Unlight.Models.Card.ID(kv.Key).Color == color)
                );
            }
            result = tmpColor;
        }

        return result;
    }
}
