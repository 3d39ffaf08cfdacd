/*
 * Declares the value types a configuration key can hold and the choices of symmetric cipher.
 */
namespace Dalrarel.Tools
{
    /// <summary>
    /// 配置键值的数据类型
    /// </summary>
    internal enum KeyFieldType
    {
        typeString,
        typeBool,
        typeDateTime,
        typeInteger,
        typeFloat,
        typeBinary,
    }

    /// <summary>
    /// 对称加密算法
    /// </summary>
    internal enum CrypteAlgorithm
    {
        AES,
        DES,
        TripleDES,
        RC2,
    }
}
