/*
 * Wraps a currency type that converts between display strings and the CurrencyType enum, so "eur"
 * parses to eur and prints back as "€".
 */
using System;
using UnityEngine;

[Serializable]
public class Currency
{
    [SerializeField] CurrencyType _currencyType;

    public Currency(string s)
    {
        _currencyType = Parse(s);
    }

    public Currency(Currency currency)
    {
        _currencyType = currency._currencyType;
    }

    /// <summary>
    /// Any string without a case, including null, logs an error and falls back to eur, the initial
    /// value.
    /// </summary>
    public static CurrencyType Parse(string s)
    {
        CurrencyType currencyType = CurrencyType.eur;
        switch (s)
        {
            case "€":
            case "eur":
            case "EUR":
                currencyType = CurrencyType.eur; break;

            case "UG":
            case "coin":
                currencyType = CurrencyType.coin; break;

            default:
                Debug.LogError(">>> " + s + " string not found.");
                break;
        }

        return currencyType;
    }

    public override string ToString()
    {
        // An enum value without a case logs an error and yields an empty string.
        string s = "";
        switch (_currencyType)
        {
            case CurrencyType.eur:
                s = "€"; break;

            case CurrencyType.coin:
                s = "UG"; break;

            default:
                Debug.LogError($">>> {_currencyType} string not found.");
                break;
        }

        return s;
    }
}
