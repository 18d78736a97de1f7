/*
 * Shows the player's money as a row of one-character counters. UpdateCounter formats the value,
 * skips work when the text is unchanged and counts trailing suffix letters. SetCountersNumber then
 * creates or destroys counters to match the length and lays them out right to left. Each counter
 * then gets its character, and the row is recentred after every layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class MoneyCounter : MonoBehaviour
{
    public GameObject counterSample;
    [Inject]
    [NonSerialized]
    public GlobalStat GlobalStat;
    private List<Counter> counters = new List<Counter>();
    /// <summary>
    /// Starts empty so the first UpdateCounter always lays out, since a formatted number is never
    /// empty.
    /// </summary>
    private string currentValue = string.Empty;

    /// <summary>
    /// Counters are kept in string order, index 0 leftmost; growing appends clones under this
    /// transform and shrinking destroys from the end.
    /// </summary>
    private void SetCountersNumber(int quantity, int chars = 0)
    {
        if (counters.Count < quantity)
        {
            while (counters.Count < quantity)
            {
                Counter counter = Instantiate<GameObject>(this.counterSample).GetComponent<Counter>();
                this.counters.Add(counter);
                counter.transform.parent = this.transform;
                counter.transform.localScale = Vector3.one;
                counter.transform.localPosition = new Vector3(0.27f * (this.counters.Count - 1), 0.0f, 0.0f);
            }
        }
        else if (this.counters.Count > quantity)
        {
            while (this.counters.Count > quantity)
            {
                Counter counter = this.counters[this.counters.Count - 1];
                this.counters.RemoveAt(this.counters.Count - 1);
                UnityEngine.Object.Destroy(counter.gameObject);
            }
        }
        float x = 0.0f;
        
        if(chars == 0)
        {
            for (int index = this.counters.Count - 1; index >= 0; --index)
            {
                counters[index].transform.localPosition = new Vector3(x, 0.0f, 0.0f);

                if (index > 0)
                {
                    // charsToEnd counts the characters from this one to the end. Every third gets a
                    // wider 0.32 gap, so 1234567 reads 1 234 567.
                    int charsToEnd = quantity - index;

                    if (charsToEnd > 0 && charsToEnd % 3 == 0)
                        x -= 0.32f;
                    else
                        x -= 0.27f;
                }
            }
        }
        else
        {
            // With suffix letters, those last chars sit 0.27 apart at the right, a 0.32 gap
            // follows them, and the rest use plain 0.27 steps with no thousands grouping. For five
            // characters with one suffix, positions run -1.13, -0.86, -0.59, -0.32, 0.
            for (int index = 0; index < chars; index++)
            {
                counters[this.counters.Count - 1 - index].transform.localPosition = new Vector3(x, 0.0f, 0.0f);

                if (index + 1 == chars)
                    x -= 0.32f;
                else
                    x -= 0.27f;
            }

            for (int index = this.counters.Count - 1 - chars; index >= 0; --index)
            {
                counters[index].transform.localPosition = new Vector3(x, 0.0f, 0.0f);

                if (index > 0)
                    x -= 0.27f;
            }
        }
        // Shifts right by half the width to centre the row. For 1000, x ends at -0.86 and the
        // shift is 0.43.
        transform.localPosition = new Vector3(-0.5f * x, 3.7f, 8.5f);
    }

    public void UpdateCounter()
    {
        string str = string.Empty;

        // Values under 10^12 in magnitude show as rounded whole numbers; larger ones go through
        // Utils.GetNumberRepresentation.
        if (Math.Abs(GlobalStat.money) < System.Math.Pow(10.0, 12.0))
            str = Math.Round(GlobalStat.money).ToString();
        else
            str = Utils.GetNumberRepresentation(GlobalStat.money);
        if (currentValue.Equals(str))
            return;

        currentValue = str;
        int symbols = 0;

        // Counts how many characters from the end are B, K or M.
        for (; CheckSymbol(currentValue[currentValue.Length - 1 - symbols]); ++symbols)
        {
        }
        SetCountersNumber(currentValue.Length, symbols);

        for (int index = 0; index < currentValue.Length; ++index)
        {
            counters[index].SetText(currentValue[index].ToString());
        }
    }

    private bool CheckSymbol(char symbol)
    {
        if (symbol == 'B' || symbol == 'K' || symbol == 'M')
            return true;
        return false;
    }
}
