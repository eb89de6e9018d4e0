/*
 * Records the starting positions of the given objects, then scales their X positions by the screen
 * aspect divided by the w:h reference aspect. Pressing U reapplies this.
 */
using UnityEngine;

public class Resizer : MonoBehaviour
{
    public GameObject[] btn;
    public float w = 4, h = 3;
    private float k = 1.0f;

    private Vector3[] vbtn;
    private float cw, ch, ck;

    public void ResizeGUI()
    {
        k = w / h;
        cw = Screen.width; ch = Screen.height;
        ck = cw / ch;

        // For example, a 16:9 screen against 4:3 gives ck/k ≈ 1.33, so a stored x of 3 becomes 4.
        for (int i = 0; i < btn.Length; i++) btn[i].transform.position = new Vector3(vbtn[i].x * ck / k, vbtn[i].y, vbtn[i].z);
    }

    public void Awake()
    {
        vbtn = new Vector3[btn.Length];
        for (int i = 0; i < btn.Length; i++)
        {
            vbtn[i] = btn[i].transform.position;
        }
        ResizeGUI();
    }
    public void Update()
    {
        if (UnityEngine.Input.GetKeyDown(KeyCode.U))
        {
            ResizeGUI();
        }
    }
}
