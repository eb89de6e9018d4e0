/*
 * Each frame, shows every object in btns if any non-null menu object is itself active, and hides
 * them otherwise.
 */
using UnityEngine;

public class ShowHide : MonoBehaviour
{
    public GameObject[] menu;
    public GameObject[] btns;
    private bool b;
    private int i;

    private void Update()
    {
        b = false;
        foreach (GameObject go in menu)
        {
            if (go != null && go.activeSelf)
            {
                b = true;
            }
        }

        foreach (GameObject go in btns)
        {
            go.SetActive(b);
        }
    }
}
