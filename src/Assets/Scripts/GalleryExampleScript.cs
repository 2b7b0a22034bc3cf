/*
 * Loads a set number of random Unsplash photos into the gallery as clickable thumbnails. Clicking
 * one stores its id and shows it in the preview. The static list and counter track brainstorm
 * widgets waiting for their photo and are shared with BrainstormInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnsplashExplorerForUnity;

/// <summary>
/// The photo gallery of the brainstorm panel : the picked photo becomes the brainstorm's image
/// </summary>
public class GalleryExampleScript : MonoBehaviour
{
    // Widgets waiting for their photo (LobbyManager.DownloadUnsplashPhoto)
    public static List<(string imageID, BrainstormInfo brainstormInfo)> brainstormAndImageID = new List<(string imageID, BrainstormInfo brainstormInfo)>();
    public static int brainstormNumber;

    public string actualPhotoID = string.Empty;

    [Header("Gallery")]
    [SerializeField] private int photoCount = 12;
    [SerializeField] private Transform viewportContent;
    [SerializeField] private GameObject photoPrefab;
    [SerializeField] private GameObject loadingIndicator;
    [SerializeField] private RawImage preview;

    public async void LoadRandomsPhoto()
    {
        loadingIndicator.SetActive(true);
        try
        {
            List<UnsplashPhoto> photos = await UnsplashExplorer.ListPhotosAsync(photoCount);
            // Each thumbnail is awaited before the next widget is made. A failure ends the loop,
            // keeps the thumbnails already added and is logged.
            foreach (UnsplashPhoto photo in photos)
            {
                GameObject photoObject = Instantiate(photoPrefab, viewportContent);
                // The object's name carries the photo id, which ChoosePhoto reads back as the
                // chosen id.
                photoObject.name = photo.id;
                photoObject.GetComponent<Button>().onClick.AddListener(() => ChoosePhoto(photoObject));
                photoObject.GetComponent<RawImage>().texture = await new UnsplashDownloader().DownloadPhotoAsync(photo, new Progress<float>(), UnsplashPhotoSize.Thumb);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            UserLogManager.Instance.AddLog("Gallery not loaded : " + e.Message);
        }
        // Reached after success or a caught failure, so the indicator is hidden in both cases.
        loadingIndicator.SetActive(false);
    }

    private void ChoosePhoto(GameObject photoObject)
    {
        actualPhotoID = photoObject.name;
        preview.texture = photoObject.GetComponent<RawImage>().texture;
        preview.gameObject.SetActive(true);
    }
}
