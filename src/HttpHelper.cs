/*
 * Posts JSON through one shared static HttpClient and blocks until the response body has been
 * read, reporting every failure as one wrapped exception.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace AlroRo
{
    /// <summary>
    /// 简化的 HTTP 帮助类，提供同步风格的 POST 调用。
    /// 注意：内部使用 Task.Run(...).GetAwaiter().GetResult() 阻塞当前线程，调用方请在后台线程使用。
    /// </summary>
    public class HttpHelper
    {
        //创建共享的HttpClient实例（避免每次请求都创建新连接）
        private static readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// 同步 POST JSON，并返回响应字符串
        /// </summary>
        public string PostJson(string url, string jsonData)
        {
      
            // Both async calls run inside Task.Run, so GetResult waits on a thread-pool task and
            // not on a continuation that needs the caller's synchronization context; this avoids
            // deadlocking a UI thread.
            try
            {
                // 构建请求内容
                var content = new StringContent(
                        
                    jsonData,
                    Encoding.UTF8,
                    "application/json"
                );
                // 发送POST请求并获取响应
                var response = Task.Run(() => _httpClient.PostAsync(url, content)).GetAwaiter().GetResult();
                    
                response.EnsureSuccessStatusCode(); // 确保请求成功
                    
        // 读取响应内容
                var responseContent = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                    
                return responseContent;
            }
            catch (Exception ex)
            {
                // DNS errors, timeouts and non-2xx statuses all arrive as a plain Exception with
                // this prefix, and InnerException keeps the original.
                throw new Exception("POST请求失败: " + ex.Message, ex);
            }
        }
    }
}
