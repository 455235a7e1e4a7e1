using UnityEngine;

public delegate void WWWCallBackTexture(Texture2D texture);
