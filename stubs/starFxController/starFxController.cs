// Stand-in for the Star FX effect controller component: the result popup only holds a reference to it.
using UnityEngine;

public class starFxController : MonoBehaviour
{
}
