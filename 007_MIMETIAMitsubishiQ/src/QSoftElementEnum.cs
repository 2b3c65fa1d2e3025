namespace MIMETIA.Mitsubishi_Q
{
    /// <summary>
    /// 软元件枚举
    /// </summary>
    internal enum QSoftElementEnum
    {
        /// <summary>
        /// 输入继电器
        /// </summary>
        X = 0x9C,

        /// <summary>
        /// 输出继电器
        /// </summary>
        Y = 0x9D,

        /// <summary>
        /// 内部继电器
        /// </summary>
        M = 0x90,

        /// <summary>
        /// 锁存继电器(断电保持)
        /// </summary>
        L = 0x92,

        /// <summary>
        /// 步进继电器
        /// </summary>
        S = 0x98,

        /// <summary>
        /// 链接继电器
        /// </summary>
        B = 0xA0,

        /// <summary>
        /// 报警继电器
        /// </summary>
        F = 0x93,

        /// <summary>
        /// 数据寄存器
        /// </summary>
        D = 0xA8,

        /// <summary>
        /// 链接寄存器
        /// </summary>
        W = 0xB4,

        /// <summary>
        /// 文件寄存器
        /// </summary>
        R = 0xAF,

        /// <summary>
        /// 文件寄存器(基本型)
        /// </summary>
        ZR = 0xB0,

        /// <summary>
        /// 定时器(触点)
        /// </summary>
        TS = 0xC1,

        /// <summary>
        /// 定时器(线圈)
        /// </summary>
        TC = 0xC0,

        /// <summary>
        /// 定时器(当前值)
        /// </summary>
        TN = 0xC2,

        /// <summary>
        /// 计数器(触点)
        /// </summary>
        CS = 0xC4,

        /// <summary>
        /// 计数器(线圈)
        /// </summary>
        CC = 0xC3,

        /// <summary>
        /// 计数器(当前值)
        /// </summary>
        CN = 0xC5


    }
}
