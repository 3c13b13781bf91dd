using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
    /// <summary>
    /// 静态响应模型
    /// 用于显示静态页面，比如商家的品牌故事
    /// </summary>
    public class ResHtmlpage : NResponse
    { 
        /// <summary>
        /// Html内容
        /// </summary>
        public string HtmlContent { get; set; }
        /// <summary>
        /// 外部文件（可以用于从CDN拉取样式和图片等文件）
        /// </summary>
        public List<ExtFile> ExtFiles { get; set; }

        public void GenerateTestContent()
        {
            
        }

        /// <summary>
        /// One external file of a static page, such as a style or image, reachable by both a local
        /// and a download address. LastUpdate is nullable, so a file may carry no update time.
        /// </summary>
        public class ExtFile
        {
            /// <summary>
            /// 本地URL
            /// </summary>
            public string LocalUrl { get; set; }
            /// <summary>
            /// 下载URL
            /// </summary>
            public string DownloadUrl { get; set; }
            /// <summary>
            /// 上次更新的时间
            /// </summary>
            public DateTime? LastUpdate { get; set; }
        }
    }
}
