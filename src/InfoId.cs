/*
 * Component holding one public GameObject reference, _itemAva.
 */
using UnityEngine;

public class InfoId : MonoBehaviour {
    public GameObject _itemAva;
}
