using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardSpecialChar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject keyFill;
    public KeyboardButtonController keyboardButtonController;
    /// <summary>
    /// Child 1 must be the key fill. OnEnable runs before Start, so keyFill needs an inspector
    /// value for the first enable.
    /// </summary>
    private void Start() {
        // On récupère le fond du bouton
        keyFill = gameObject.transform.GetChild(1).gameObject;
    }

    // Activé à chaque ouverture du clavier
    private void OnEnable() {
        // On désactive la couleur vert d'Orb
        keyFill.SetActive(false);
    }

    // Survol | gestion de la couleur + récupération valeur du bouton au préalable
    public void OnPointerEnter(PointerEventData eventData)
    {
        keyFill.SetActive(true);
        // Stores this key's label in the shared controller so the hovered character is known on
        // press.
        keyboardButtonController.specialChar = gameObject.GetComponent<KeyboardButtonController>().containerText.text;
    }

    // Survol arrêté
    public void OnPointerExit(PointerEventData eventData)
    {
        keyFill.SetActive(false);
    }

}
