using System.Collections.Generic;
using UnityEngine;

public class ChooseBrainstormBkgd : MonoBehaviour
{
    // Index of the chosen background (the db id is i + 1)
    public int i;
    [SerializeField] private List<GameObject> selectedMarks = new List<GameObject>();

    public void SetBackground(int index)
    {
        i = index;
        for (int k = 0; k < selectedMarks.Count; k++)
        {
            selectedMarks[k].SetActive(k == i);
        }
    }
}
