/*
 * Tags a customer email through an HTTP POST and waits on the Unity web request by polling it,
 * yielding between checks. The outcome is only logged, so callers get no result and no exception
 * when the request fails.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace Shopify
{
    public static class ShopifyUtilities
    {
        public static async Task TagUserAsToolUser(string userEmail)
        {
            Debug.Log(">>>[Shopify] Trying to tag user as Tool User...");
            
            await TagUserAs(userEmail, "ToolUser");
        }

        private static async Task TagUserAs(string email, string tag)
        {
            // The email is URL-escaped, a null email is sent as an empty value, and the request
            // body is empty.
            var request = UnityWebRequest.Post(
                $"https://api.tagging-service.example/shopify/tag-customer?email={Uri.EscapeDataString(email ?? "")}&tag={tag}",
                "");

            // The request is disposed when the method returns, after its result and response text
            // have been read.
            using var _ = request;
            
            var operation = request.SendWebRequest();
            while (!operation.isDone) 
                await Task.Yield();

            if (request.result == UnityWebRequest.Result.Success) 
                Debug.Log($">>>[Shopify]: Tagging user successfully." + request.downloadHandler.text);
            else
                Debug.LogError(">>>[Shopify]: Error tagging user: " + request.error); 
        }
    }
}
