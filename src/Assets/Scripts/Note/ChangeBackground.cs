/*
 * Cycles through background objects with exactly one active, wrapping at both ends and showing the
 * active object's name as the title; with three backgrounds, going up from index 2 returns to 0,
 * and going down from 0 gives 2.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class ChangeBackground : MonoBehaviour
{
    public List<GameObject> backgrounds;
    public TextMeshProUGUI bkgdTitle;

    public int i = 0;

    public void ChangeBkgdUp()
    {
        backgrounds[i].SetActive(false);
        i++;
        if (i > backgrounds.Count - 1) i = 0;
        backgrounds[i].SetActive(true);
        bkgdTitle.text = backgrounds[i].name;
    }

    public void ChangeBkgdDown()
    {
        backgrounds[i].SetActive(false);
        i--;
        if(i < 0) i = backgrounds.Count - 1;
        backgrounds[i].SetActive(true);
        bkgdTitle.text = backgrounds[i].name;
    }
}
