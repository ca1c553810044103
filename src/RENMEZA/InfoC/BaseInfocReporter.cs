using System;

/// <summary>
/// Infoc接口命名空间
/// </summary>
namespace RENMEZA.InfoC
{
    /// <summary>
    /// Each reporter subclass must supply reporting, lifecycle, device and network members; only
    /// the timestamp is implemented here.
    /// </summary>
    public abstract class BaseInfocReporter
    {
        /// <summary>
        /// 初始化函数
        /// </summary>
        public BaseInfocReporter()
        {
            // Init runs through the subclass override before the subclass constructor body
            // executes, so an override must not depend on state that body assigns.
            Init();
        }

        /// <summary>
        /// 上报信息数据接口
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="args">Arguments.</param>
        public abstract void Report(string tableName, params object[] args);

        /// <summary>
        /// 数据上报方法
        /// </summary>
        /// <param name="tableName">Table name.</param>
        /// <param name="data">Data.</param>
        public abstract void ReportData(string tableName, string data);

        /// <summary>
        /// 上报埋点数据
        /// </summary>
        /// <param name="action">Action.</param>
        public abstract void ReportEvent(int action);

        /// <summary>
        /// Subclasses may override this. By default it returns Unix time as decimal text, in
        /// seconds or, when ms is true, milliseconds.
        /// </summary>
        public virtual string getCurrentTime(bool ms = false)
        {
            return GetTimeStamp(ms);
        }

        /// <summary>
        /// 公共方法，获取时间戳
        /// </summary>
        /// <returns></returns>
        private string GetTimeStamp(bool ms = false)
        {
            TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Convert.ToInt64 rounds to the nearest whole number rather than truncating, so 1.6
            // seconds becomes 2.
            if (ms)
                return Convert.ToInt64(ts.TotalMilliseconds).ToString();
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public abstract void Init();

        /// <summary>
        /// 调用Home键返回游戏，暂停游戏
        /// </summary>
        /// <param name="isPause"></param>
        public abstract void OnApplicationPause(bool isPause);


        /// <summary>
        /// 退出游戏时调用
        /// </summary>
        public abstract void OnApplicationQuit();


        /// <summary>
        /// 获取当前手机的网络状态
        /// </summary>
        /// <returns></returns>
        public abstract string getNetworkStatus();


        /// <summary>
        /// 获取当前的设备ID
        /// </summary>
        /// <returns></returns>
        public abstract string getDeviceId();


        /// <summary>
        /// 埋点数据接口
        /// </summary>
        /// <param name="eventName">Event name.</param>
        /// <param name="args">Arguments.</param>
        public abstract void InfocEvent(string eventName, params object[] args);

        public abstract void InitCMPlaySDK();
    }
}
