/*
 * Contract with a single method taking the string id of a bought item.
 */
using UnityEngine;

interface IPurchase {
  void BuyItemComplete(string itemId);
  
}
