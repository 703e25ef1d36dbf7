/*
 * Base for shop products: each subclass fixes its readonly ProductType through the constructor and
 * overrides Invoke to apply the product.
 */
using System.Threading.Tasks;
using UnityEngine;

public abstract class ProductBaseSO : ScriptableObject
{
    public readonly ProductType type;
    public string key;
    public Sprite icon;
    public double price;
    public Currency currency;
    public ProductBaseSO(ProductType type)
    {
        this.type = type;
    }

    /// <summary>
    /// Returns a localization error key; this base version always reports "PRODUCT.ERROR".
    /// </summary>
    public virtual async Task<string> Invoke()
    {
        string error = null;
        await Task.Delay(0);
        error = "PRODUCT.ERROR";
        Debug.Log(">>> " + error);
        return error;
    }
}
