/*
 * Lazily creates one shared provider that rereads the configuration from the database on every
 * LoadConfigModel call and keeps the last result in a field until Dispose clears it.
 */
using System;
using com.Drareno.Model;
using com.Drareno.SqliteServer;

public sealed class ConfigProvider
{
    private static ConfigProvider instance;
    private ConfigModel configModel;

    private ConfigProvider()
    {
    }

    public static ConfigProvider GetInstance()
    {
        if (instance == null)
        {
            instance = new ConfigProvider();
        }
        return instance;
    }

    /// <summary>
    /// 从数据库重新读取配置
    /// </summary>
    public ConfigModel LoadConfigModel()
    {
        // Each call builds a new ConfigServer and queries again, so repeated calls return a fresh
        // model each time rather than a cached one.
        configModel = new ConfigServer().GConfigModel();
        return configModel;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        configModel = null;
    }

    ~ConfigProvider()
    {
        Dispose(false);
    }
}
