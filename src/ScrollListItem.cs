using UnityEngine;

//ScrollList の1行
public class ScrollListItem : MonoBehaviour
{
}
