/*
 * The values that the windows, dialogs and ContentsManager pass between them: the boxes of the
 * catalogue, the export format and target, the import source, the rotation and the grouping
 * command's parameter.
 */
namespace FennoTo
{
    /// <summary>
    /// ボックス
    /// </summary>
    public enum Category
    {
        Non,
        Seiri,
        Omoide,
        Album,
        File,
        Trash,
    }

    /// <summary>
    /// 書き出し形式
    /// </summary>
    public enum ExportFormat
    {
        Image,
        Pdf,
    }

    /// <summary>
    /// 回転
    /// </summary>
    public enum Rotate
    {
        Rotate90,
        Rotate270,
    }

    /// <summary>
    /// 読み込み元
    /// </summary>
    public enum ImportFrom
    {
        Files,
        Folder,
        CaltaLia,
        Cloud,
        Twain,
    }

    /// <summary>
    /// 書き出し先
    /// </summary>
    public enum ExportTo
    {
        Folder,
        Cloud,
    }

    /// <summary>
    /// グループ化 / グループ解除
    /// </summary>
    public enum Grouping
    {
        Grouping,
        Release,
    }
}
