/*
 * Keeps one bound notification provider per combination of server, DC, attribute map and user for
 * the whole AppDomain, created on first request and disposed when the domain unloads. Creation
 * failures are logged and return null without storing anything, so the next request tries again.
 */
namespace LightLDAP.Notification
{
  using System;
  using System.Collections;

  using LightLDAP.Helpers;
  using LightLDAP.Utility;

  using Sitecore.Diagnostics;

  public class DirectoryNotificationManager
  {
    private static readonly object lockObject;

    private static readonly Hashtable providers;

    /// <summary>
    /// Runs once before first use and registers the unload handler that disposes every stored
    /// provider.
    /// </summary>
    static DirectoryNotificationManager()
    {
      lockObject = new object();
      providers = new Hashtable();

      AppDomain.CurrentDomain.DomainUnload += DomainUnload;
    }

    public static DirectoryNotificationProvider GetProvider(string path, string user, string password, string attributeMapName)
    {
      Assert.ArgumentNotNullOrEmpty(path, "path");
      Assert.ArgumentNotNullOrEmpty(attributeMapName, "attributeMapName");

      // A path without a DC part gets no notification provider.
      string dc = LDAPPathUtil.GetDC(path);
      if (string.IsNullOrEmpty(dc))
      {
        return null;
      }

      //Получаем, server
      string server = LDAPPathUtil.GetServer(path).ToLower();
      //Ключ представляет 4 части: сервер, dc, карта атрибутов, имя пользователя.
      string key = string.Join(string.Empty, new[] { server, dc, attributeMapName, (user ?? string.Empty).ToLower() });

      // The key joins its parts with no separator, lowercasing only server and user: "Srv", "x",
      // "map", "Bob" give "srvxmapbob". This unlocked lookup relies on Hashtable allowing
      // concurrent reads with one writer; writes happen only under the lock.
      if (providers.Contains(key))
      {
        return (DirectoryNotificationProvider)providers[key];
      }

      lock (lockObject)
      {

        //We need to check the collection again (one more "if")in case a user created provider between first "if" and lock
        if (providers.Contains(key))
        {
          return (DirectoryNotificationProvider)providers[key];
        }

        try
        {
          //Получаем Connection из пула с указанным именем сервера. IP адрес.
          var connection = ConnectionPool.GetConnection(LDAPPathUtil.GetServer(path), user, password);
          //Создаем провайдера.
          var directoryConnection = new DirectoryNotificationProvider(connection, LDAPPathUtil.GetDC(path), attributeMapName);
          // Binding comes before Add, so a provider whose bind throws is never stored.
          directoryConnection.Bind();
          providers.Add(key, directoryConnection);

          return directoryConnection;
        }
        catch (Exception ex)
        {
          Log.Warn(
            "Notification control is not allowed or the server is unavailable: " + ex,
            new object());
          return null;
        }
      }
    }

    private static void DomainUnload(object sender, EventArgs e)
    {
      lock (lockObject)
      {
        foreach (DirectoryNotificationProvider provider in providers.Values)
        {
          provider.Dispose();
        }

        providers.Clear();
      }
    }
  }
}
