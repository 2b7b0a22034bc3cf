/*
 * Pairs a user id with the image and text components that show that user.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserWaitingProp : MonoBehaviour
{
    public int idUser;

    public Image imgUser;
    public TextMeshProUGUI txtUserName;
}
