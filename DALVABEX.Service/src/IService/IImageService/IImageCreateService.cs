namespace DALVABEX.Service.IService.IImageService
{
    /// <summary>
    /// Reports failure through its bool result.
    /// </summary>
    public interface IImageCreateService
    {
        /// <summary>
        /// 创建图片素材缩略图
        /// </summary>
        /// <param name="imgPath">原图路径</param>
        /// <param name="thumbnailPath">缩略图路径</param>
        /// <returns>创建缩略图是否成功</returns>
        bool CreateImgThumbnail(string imgPath, string thumbnailPath);
    }
}
