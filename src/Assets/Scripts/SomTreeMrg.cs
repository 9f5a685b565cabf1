using UnityEngine;

public class SomTreeMrg : MonoBehaviour
{
    public void AddSom(bool _isAdd)
    {
    }
}
