/*
 * A console element that fills in and parses its values and returns its GameObject instance.
 */
using UnityEngine;

public interface IConsoleElement
{
    void SetValues();
    void ParseValues();
    GameObject GetInstance();
}
