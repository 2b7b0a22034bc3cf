/*
 * Renders a QR code with ZXing into a 256×256 texture and shows it on a RawImage. At Start it
 * encodes a link made from a fixed prefix and the current room's code. Encode produces one Color32
 * per pixel at the texture's size, which is then copied into the texture.
 */
using ZXing;
using UnityEngine;
using UnityEngine.UI;

public class QrCodeGenerator : MonoBehaviour
{
    [SerializeField]
    private RawImage _rawImageReceiver;

    private Texture2D _qrCodeTexture;

    private string uri = "http://rooms.example?idRoom=";

    [SerializeField]
    private GameManager gameManager;

    private string url;
    
    void Start()
    {
        // The manager is looked up by GameObject name, which replaces any value set in the
        // Inspector.
        gameManager = GameObject.Find("--- APP MANAGER ---").GetComponent<GameManager>();
        // The texture must exist before encoding, because Encode takes its width and height from
        // it.
        _qrCodeTexture = new Texture2D(256, 256);
        url = uri + gameManager.room.code;
        EncodeTextToQrCode(url);
    }

    private Color32[] Encode(string textForEncoding, int width, int height)
    {
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new ZXing.Common.EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = 1
            }
        };
        // Returns width × height pixels, 65,536 for 256×256, which matches what SetPixels32
        // expects for this texture.
        return writer.Write(textForEncoding);
    }

    public void EncodeTextToQrCode()
    {
        // This overload always encodes the same fixed text rather than the room link.
        Color32[] _convertPixelsToTexture = Encode("http://google.com", _qrCodeTexture.width, _qrCodeTexture.height);
        
        _qrCodeTexture.SetPixels32(_convertPixelsToTexture);
        _qrCodeTexture.Apply();
        
        _rawImageReceiver.texture = _qrCodeTexture;
    }

    public void EncodeTextToQrCode(string url)
    {
        Color32[] _convertPixelsToTexture = Encode(url, _qrCodeTexture.width, _qrCodeTexture.height);

        _qrCodeTexture.SetPixels32(_convertPixelsToTexture);
        _qrCodeTexture.Apply();

        _rawImageReceiver.texture = _qrCodeTexture;
    }

    private Texture2D ResizeQRCode(Texture2D source, int newWidth, int newHeight)
    {
        RenderTexture rt = new RenderTexture(newWidth, newHeight, 24);
        Graphics.Blit(source, rt);
        RenderTexture.active = rt;

        Texture2D resized = new Texture2D(newWidth, newHeight);
        // Point filtering keeps the QR modules' edges sharp rather than blurring them.
        resized.filterMode = FilterMode.Point;
        // ReadPixels copies from the active render texture, so rt must be set as active first.
        resized.ReadPixels(new Rect(0, 0, newWidth, newHeight), 0, 0);
        resized.Apply();

        RenderTexture.active = null;
        rt.Release();

        return resized;
    }
}
