/*
 * Holds compile-time constants shared across the program: colours, frame rates, durations, profile
 * and track identifiers, preview file names, service names, parameter keys, UI font settings and
 * dialog titles. Because they are const, each value is copied into every assembly that uses it
 * when that assembly compiles, so changing one requires rebuilding those assemblies. PictureFPS
 * and PictureDefaultDuration are bytes, which promote to int in arithmetic, so 5 * 25 gives 125
 * with no byte overflow.
 */
namespace MovieMaker.Common
{
    ///静态常量类
    public static class Constants
    {
        /// <summary>
        /// 字体样式颜色
        /// </summary>
        public const string SelectedColorString = "#4b9ae9";

        /// <summary>
        /// 未选中颜色
        /// </summary>
        public const string UnSelectedColorString = "#333644";

        /// <summary>
        /// 图片每秒多少帧
        /// </summary>
        public const byte PictureFPS = 25;

        /// <summary>
        /// 视频的帧率
        /// </summary>
        public const double ProfileFPS = 25;

        /// <summary>
        /// 播放时画布的输出格式描述
        /// </summary>
        public const string PlayProfile = "atsc_450p_25";

        /// <summary>
        /// 画布的预览格式描述
        /// </summary>
        public const string PreviewProfile = "cif_320p_25";

        /// <summary>
        /// 画布的剪辑格式描述
        /// </summary>
        public const string SnipProfile = "hdv_720_25p";

        /// <summary>
        /// MLT生成的预览图片的最小帧数
        /// </summary>
        public const int MinClipFrame = 3;

        /// <summary>
        /// 添加到视频轨上的图片的默认时间长度(秒)
        /// </summary>
        public const byte PictureDefaultDuration = 5;

        /// <summary>
        /// 主轨道的ID
        /// </summary>
        public const string PrimaryTrackID = "Track0";

        /// <summary>
        /// 副轨道的ID
        /// </summary>
        public const string SecondTrackID = "Track1";
        /// <summary>
        /// 过度轨道的ID
        /// </summary>
        public const string TransitionTrack = "TrackTransition";

        /// <summary>
        /// 语音和音乐轨道的ID
        /// </summary>
        public const string m_audioTrackID_0 = "AudioTrack0";

        /// <summary>
        /// 音效轨道的ID
        /// </summary>
        public const string m_audioTrackID_1 = "AudioTrack1";

        /// <summary>
        /// 视频剪辑的预览
        /// </summary>
        public const string PreviewEffectClip = "preview1.webm";

        /// <summary>
        /// 做转场动画的A预览视频
        /// </summary>
        public const string PreviewTranClipA = "preview2.webm";

        /// <summary>
        /// 做转场动画的B预览视频
        /// </summary>
        public const string PreviewTranClipB = "preview3.webm";

        /// <summary>
        /// 做转场动画的A预览图片
        /// </summary>
        public const string PreviewImageClip1 = "preview1.jpg";

        /// <summary>
        /// 做转场动画的B预览图片
        /// </summary>
        public const string PreviewImageClip2 = "preview2.jpg";

        /// <summary>
        /// 图片大小预览图片
        /// </summary>
        public const string PreviewImageAR = "preview4.png";

        /// <summary>
        /// Each of these two values equals its own constant name.
        /// </summary>
        public const string BaseVideo = "BaseVideo";
        public const string Configs = "Configs";

        #region

        /// <summary>
        /// The value "freeimage" differs from the constant's name, so search by value when tracing
        /// its use.
        /// </summary>
        public const string MltService_Qimage = "freeimage";

        /// <summary>
        /// These service values are the lowercase form of each constant's suffix.
        /// </summary>
        public const string MltService_Image = "image";

        public const string MltService_Video = "video";

        public const string MltService_Text = "text";

        public const string MltService_Avformat = "avformat";

        public const string MltService_Timewarp = "timewarp";


        #endregion

        #region UI 设置

        /// <summary>
        /// Colours are "#" hex strings and must be converted by a colour parser before drawing.
        /// </summary>
        public const string Window_BackgroundColor = "#1e1e24";
        public const string Menu_Item_DefaultColor = "#d5ddf0";
        /// <summary>
        /// Holds the same text as SelectedColorString but is a separate constant, so changing one
        /// leaves the other as it is.
        /// </summary>
        public const string Menu_Item_FocusColor = "#4b9ae9";

        /// <summary>
        /// Menu, Classification, Matrial and Player backgrounds hold the same value in four
        /// separate constants.
        /// </summary>
        public const string Menu_BackgroundColor = "#262830";
        public const string Classification_BackgroundColor = "#262830";
        public const string Classification_FontName = "Arial";
        /// <summary>
        /// Font sizes and spacings are kept as strings, so callers must parse them to numbers.
        /// </summary>
        public const string Classification_FontSize = "14";
        public const string Classification_FontDefaultColor = "#b7b9c1";
        public const string Classification_FontDisableColor = "#545767";
        public const string Classification_TextSpacing = "40";

        /// <summary>
        /// Matrial is spelled this way in every constant of this group.
        /// </summary>
        public const string Matrial_BackgroundColor = "#262830";
        public const string Matrial_FontName = "Arial";
        public const string Matrial_FontSize = "14";
        public const string Matrial_FontDefaultColor = "#b7b9c1";
        public const string Matrial_TextSpacing = "40";

        public const string Player_BackgroundColor = "#262830";

        public const string Player_Volume_FontName = "Arial";
        public const string Player_Volume_FontSize = "16";
        public const string Player_Volume_FontDefaultColor = "#b7b9c1";
        public const string Player_Volume_TextSpacing = "40";

        /// <summary>
        /// The player time uses a different font name from the "Arial" used by the other groups.
        /// </summary>
        public const string Player_Time_FontName = "DIN";
        public const string Player_Time_FontSize = "20";
        public const string Player_Time_FontDefaultColor = "#e0e0e0";
        /// <summary>
        /// This spacing is negative, so any parser reading these values must accept a sign.
        /// </summary>
        public const string Player_Time_TextSpacing = "-25";


        /// <summary>
        /// Unlike the dialog titles below, this title is a lowercase string.
        /// </summary>
        public const string Resize_Title = "attribute";
        #endregion

        /// <summary>
        /// MLT的水平翻转参数Key
        /// </summary>
        public const string Flip_H_Key = "avfilter.hflip";

        /// <summary>
        /// MLT的垂直翻转参数Key
        /// </summary>
        public const string Flip_V_Key = "avfilter.vflip";

        /// <summary>
        /// MLT的旋转参数Key
        /// </summary>
        public const string Rotate_Key = "transition.fix_rotate_x";

        /// <summary>
        /// MLT的Resize参数Key
        /// </summary>
        public const string Scale_X_Key = "scale.x";

        /// <summary>
        /// MLT的Resize参数Key
        /// </summary>
        public const string Scale_Y_Key = "scale.y";
        /// <summary>
        /// Transform keys follow the same "name.axis" form as the Scale keys.
        /// </summary>
        public const string Transform_X_Key = "transform.x";
        public const string Transform_Y_Key = "transform.y";

        /// <summary>
        /// MLT的Resize参数Key
        /// </summary>
        public const string Width_Key = "width";

        /// <summary>
        /// MLT的Resize参数Key
        /// </summary>
        public const string Height_Key = "height";

        /// <summary>
        /// MLT的Resize参数Key
        /// </summary>
        public const string Alpha_Key = "alpha";

        /// <summary>
        /// Unlike the string sizes above, this is an int and can be used in arithmetic directly.
        /// </summary>
        public const int Basic_Element_Width = 1920;

        /// <summary>
        /// Dialog titles are fixed English text with no lookup for other languages.
        /// </summary>
        public const string DIALOG_TITLE_TIP = "Tip";
        public const string DIALOG_TITLE_ERROR = "Error";
        public const string DIALOG_TITLE_WARN = "Warning";
        public const string DIALOG_TITLE_SAVEPROJECT = "Save the project";
        public const string DIALOG_TITLE_SAVEPROJECT_Error = "Save failed";
        public const string DIALOG_TITLE_EXPORT = "Export";
    }
}
