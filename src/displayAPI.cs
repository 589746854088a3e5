// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class displayAPI // SKELETON
{
    public dynamic Text(params object[] a) => null; // SKELETON
    public dynamic addAnimatedText(params object[] a) => null; // SKELETON
    public dynamic arrowLCD(params object[] a) => null; // SKELETON
    public dynamic baseScoreScale(params object[] a) => null; // SKELETON
    public dynamic baseText(params object[] a) => null; // SKELETON
    public dynamic baseTextChunkyAttract(params object[] a) => null; // SKELETON
    public dynamic baseTextChunkyCredits(params object[] a) => null; // SKELETON
    public dynamic baseTextFlat(params object[] a) => null; // SKELETON
    public dynamic baseTextSaw(params object[] a) => null; // SKELETON
    public dynamic baseTextScoreMod(params object[] a) => null; // SKELETON
    public dynamic baseVideoControl(params object[] a) => null; // SKELETON
    public dynamic baseVideoReleasePause(params object[] a) => null; // SKELETON
    public dynamic changeGUIstate(params object[] a) => null; // SKELETON
    public dynamic check_text(params object[] a) => null; // SKELETON
    public dynamic clearArrowsLCD(params object[] a) => null; // SKELETON
    public dynamic debugTextChild(params object[] a) => null; // SKELETON
    public dynamic destroy_image(params object[] a) => null; // SKELETON
    public dynamic empty_base_trashes(params object[] a) => null; // SKELETON
    public dynamic empty_slice_trash(params object[] a) => null; // SKELETON
    public dynamic getBaseParentGO(params object[] a) => null; // SKELETON
    public dynamic getVideoCameraGO(params object[] a) => null; // SKELETON
    public dynamic isSplashPlaying(params object[] a) => null; // SKELETON
    public dynamic killAnimatedTextBase(params object[] a) => null; // SKELETON
    public dynamic murderOverlays(params object[] a) => null; // SKELETON
    public dynamic remove_chunky_text_by_name(params object[] a) => null; // SKELETON
    public dynamic remove_flat_text_by_name(params object[] a) => null; // SKELETON
    public dynamic remove_image_by_name(params object[] a) => null; // SKELETON
    public dynamic remove_text_by_name(params object[] a) => null; // SKELETON
    public dynamic scale_image(params object[] a) => null; // SKELETON
    public dynamic setImageAlpha(params object[] a) => null; // SKELETON
    public dynamic setObjectActive(params object[] a) => null; // SKELETON
    public dynamic show_update_messages(params object[] a) => null; // SKELETON
    public dynamic sliceImage(params object[] a) => null; // SKELETON
    public dynamic slicePosition(params object[] a) => null; // SKELETON
    public dynamic sliceText(params object[] a) => null; // SKELETON
    public dynamic splashImage(params object[] a) => null; // SKELETON
    public dynamic splashTextChunky(params object[] a) => null; // SKELETON
    public dynamic splashTextFlat(params object[] a) => null; // SKELETON
    public dynamic stopSplashVideo(params object[] a) => null; // SKELETON
    public dynamic switchToMainCamera(params object[] a) => null; // SKELETON
    public dynamic switchToVideoCamera(params object[] a) => null; // SKELETON
    public dynamic unload_assets(params object[] a) => null; // SKELETON
    public dynamic update_base_text_pos(params object[] a) => null; // SKELETON
    public dynamic update_chunky_color(params object[] a) => null; // SKELETON
    public dynamic update_chunky_text(params object[] a) => null; // SKELETON
    public dynamic update_chunky_text_blink(params object[] a) => null; // SKELETON
    public dynamic update_chunky_text_pos(params object[] a) => null; // SKELETON
    public dynamic update_flat_text(params object[] a) => null; // SKELETON
    public dynamic update_flat_text_scale(params object[] a) => null; // SKELETON
    public dynamic update_image(params object[] a) => null; // SKELETON
    public dynamic update_pos(params object[] a) => null; // SKELETON
    public dynamic update_text(params object[] a) => null; // SKELETON
    public dynamic update_textXYfontsize(params object[] a) => null; // SKELETON
    public dynamic update_text_color(params object[] a) => null; // SKELETON
    public dynamic videoBase(params object[] a) => null; // SKELETON
    public dynamic video_splash_get_current_name(params object[] a) => null; // SKELETON
    public dynamic video_splash_priority_override(params object[] a) => null; // SKELETON
    public displayAPI(pinballController game) { } // SKELETON
    public GameObject baseTextChunky(params object[] a) => null; public GameObject baseTextChunky(object name, object color, object borderColor, object depth, object rotation, object size, object text, object x, object y, object blinkSpeed = null, string screenName = "TCM_1", string style = "center", object lineSpacing = null) => null; // SKELETON
    public bool videoSplash(string video, int vidIndex = 0, double vidDelay = 0, bool loop = false, bool pauseBase = true) => false; // SKELETON
    public GameObject baseImage(params object[] a) => null; public GameObject baseImage(object image, object name, object x, object y, object layerOrder = null, object rotation = null, object p6 = null, object mask = null, object loadType = null) => null; // SKELETON
}
