/*
 * Keeps one configuration tree per scope, loaded from JSON files with DataContractJsonSerializer
 * and written back at shutdown. InitJsonConfiguration reads every scope in a fixed order and keeps
 * each opened FileStream in configFileStreams. If a file can't be deserialized,
 * ReadJsonConfiguration puts an empty "root" array in its place. Callers read and write string
 * values by slash-separated paths through GetConfigValue and SetConfigValue, which walk the tree
 * with GetConfigObject and remember hits in configurationCache. Deinitialize serializes every
 * scope back to disk and closes the streams, unless a file was found in use and IsLocked was set.
 * ConfigurationFilePath must be set before any read or write, because every file path is built
 * from it.
 */
using SiConfiguration.Consts;
using FenraNo;
using FenraNo.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SiConfiguration
{
  public class SiCJsonConfigHelper
  {
    /// <summary>
    /// Streams stay open between read and write, so each file stays claimed by this process while
    /// the application runs.
    /// </summary>
    private Dictionary<SiEConfigScope, FileStream> configFileStreams = new Dictionary<SiEConfigScope, FileStream>();
    private static SiCJsonConfigHelper _instance;
    private string _configurationFilePath;
    /// <summary>
    /// Root node of each scope's tree, as read from its file or created empty.
    /// </summary>
    private Dictionary<SiEConfigScope, SiCConfigurationObject> jsonConfiguration = new Dictionary<SiEConfigScope, SiCConfigurationObject>();
    /// <summary>
    /// Keys have the form "{scope}/{path}", for example "User/Window/Width". The values are the
    /// same SiCConfigurationValue instances that sit in the trees, so changing Value through the
    /// cache also changes what gets written.
    /// </summary>
    private Dictionary<string, SiCConfigurationValue> configurationCache = new Dictionary<string, SiCConfigurationValue>();

    public static SiCJsonConfigHelper Instance
    {
      get
      {
        if (SiCJsonConfigHelper._instance == null)
          SiCJsonConfigHelper._instance = new SiCJsonConfigHelper();
        return SiCJsonConfigHelper._instance;
      }
    }

    /// <summary>
    /// Returns false without writing anything when IsLocked is set. If a write throws, the scopes
    /// after it are not written, the streams stay registered, and false is returned.
    /// </summary>
    public bool Deinitialize()
    {
      if (this.IsLocked)
        return false;
      try
      {
        this.WriteJsonConfiguration(SiEConfigScope.User);
        this.WriteJsonConfiguration(SiEConfigScope.System);
        this.WriteJsonConfiguration(SiEConfigScope.App);
        this.WriteJsonConfiguration(SiEConfigScope.Version);
        this.WriteJsonConfiguration(SiEConfigScope.Installation);
        foreach (Stream configFileStream in this.configFileStreams.Values)
          configFileStream.Close();
        // Clearing lets a later ReadJsonConfiguration or WriteJsonConfiguration open the files
        // again.
        this.configFileStreams.Clear();
        GC.Collect(0);
        return true;
      }
      catch (Exception ex)
      {
        SiCLogger.Error("Error while writing configuration files.", "Deinitialize", "C:\\BuildAgent\\work\\2fbb5c7f09555f06\\Sources\\Applications\\Common\\GUI\\SiConfiguration\\JsonConfiguration\\SiCJsonConfigHelper.cs", 61);
      }
      return false;
    }

    public string ConfigurationFilePath
    {
      get
      {
        return this._configurationFilePath;
      }
      set
      {
        this._configurationFilePath = value;
      }
    }

    /// <summary>
    /// Set when a file could not be opened for writing. Once true, Deinitialize saves nothing, and
    /// nothing in this class resets it.
    /// </summary>
    public bool IsLocked { get; set; }

    public string TranslateScopeToConfigFileName(SiEConfigScope scope)
    {
      string str;
      if (scope == SiEConfigScope.Version || scope == SiEConfigScope.App)
      {
        string[] strArray = SiCConfigurationManagerBase.Instance.Version.Split('.');
        str = string.Format("{0}.{1}.{2}\\GUI\\config.{3}.ui.json", (object) strArray[0], (object) strArray[1], (object) strArray[2], (object) scope);
      }
      else if (scope == SiEConfigScope.Installation)
      {
        string[] strArray = SiCConfigurationManagerBase.Instance.Version.Split('.');
        string changeset = PlasticSCM.GetChangeset();
        str = string.Format("{0}.{1}.{2}\\GUI\\config.{3}.{4}.ui.json", (object) strArray[0], (object) strArray[1], (object) strArray[2], (object) changeset, (object) scope);
      }
      else
        str = string.Format("Common\\GUI\\config.{0}.ui.json", (object) scope);
      return str;
    }

    /// <summary>
    /// Only IOException and UnauthorizedAccessException are caught. Reading stops at the first
    /// scope that fails, so later scopes get no tree.
    /// </summary>
    public void InitJsonConfiguration()
    {
      try
      {
        this.ReadJsonConfiguration(SiEConfigScope.User);
        this.ReadJsonConfiguration(SiEConfigScope.System);
        this.ReadJsonConfiguration(SiEConfigScope.App);
        this.ReadJsonConfiguration(SiEConfigScope.Version);
        this.ReadJsonConfiguration(SiEConfigScope.Installation);
      }
      catch (IOException ex)
      {
        SiCLogger.Error("Could not read configuration files.", "InitJsonConfiguration", "C:\\BuildAgent\\work\\2fbb5c7f09555f06\\Sources\\Applications\\Common\\GUI\\SiConfiguration\\JsonConfiguration\\SiCJsonConfigHelper.cs", 127);
      }
      catch (UnauthorizedAccessException ex)
      {
        SiCLogger.Error("Configuration file path is not allowed to access. Please assure correct permission.", "InitJsonConfiguration", "C:\\BuildAgent\\work\\2fbb5c7f09555f06\\Sources\\Applications\\Common\\GUI\\SiConfiguration\\JsonConfiguration\\SiCJsonConfigHelper.cs", 131);
      }
    }

    private void ReadJsonConfiguration(SiEConfigScope scope)
    {
      // Joins the base path with the scope's relative file name. The parent directory is created
      // so that OpenOrCreate below can create the file.
      string path = string.Format("{0}\\{1}", (object) this.ConfigurationFilePath, (object) this.TranslateScopeToConfigFileName(scope));
      if (!Directory.Exists(path.Substring(0, path.LastIndexOf("\\"))))
        Directory.CreateDirectory(path.Substring(0, path.LastIndexOf("\\")));
      FileStream fileStream;
      if (this.configFileStreams.ContainsKey(scope))
      {
        fileStream = this.configFileStreams[scope];
        if (!fileStream.CanRead)
        {
          fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
          this.configFileStreams[scope] = fileStream;
        }
        fileStream.Position = 0L;
      }
      else
      {
        try
        {
          // On first run OpenOrCreate makes an empty file, which then fails deserialization and
          // falls back to an empty root.
          fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
          this.configFileStreams.Add(scope, fileStream);
        }
        catch (IOException ex)
        {
          // The file is held by another process. It is opened read-only with FileShare.ReadWrite
          // so its content can still be loaded. This stream is not registered, so Deinitialize
          // neither writes nor closes it.
          this.IsLocked = true;
          Console.WriteLine(string.Format("{0} is in use by another process.", (object) path));
          fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }
      }
      // The known types let the serializer rebuild SiCConfigurationArray and SiCConfigurationValue
      // nodes from the JSON. WriteJsonConfiguration uses the same list, so what it writes reads
      // back.
      DataContractJsonSerializer contractJsonSerializer = new DataContractJsonSerializer(typeof (SiCConfigurationObject), (IEnumerable<Type>) new List<Type>()
      {
        typeof (SiCConfigurationArray),
        typeof (SiCConfigurationValue)
      });
      // Any earlier tree for the scope is replaced, so Add below cannot hit a duplicate key.
      if (this.jsonConfiguration.ContainsKey(scope))
      {
        this.jsonConfiguration.Remove(scope);
        foreach (string key in this.configurationCache.Keys.Where(k => k.StartsWith(string.Format("{0}/", (object) scope))).ToList())
          this.configurationCache.Remove(key);
      }
      try
      {
        SiCConfigurationObject local = (SiCConfigurationObject) contractJsonSerializer.ReadObject((Stream) fileStream);
        this.jsonConfiguration.Add(scope, local);
      }
      catch (SerializationException ex)
      {
        // An empty or malformed file yields an empty array keyed "root", so path lookups return
        // null and SetConfigValue can add nodes.
        SiCConfigurationArray configurationArray = new SiCConfigurationArray();
        configurationArray.Key = "root";
        this.jsonConfiguration.Add(scope, (SiCConfigurationObject) configurationArray);
      }
      finally
      {
        if (!this.configFileStreams.ContainsKey(scope))
          fileStream.Dispose();
      }
    }

    /// <summary>
    /// With a registered stream, closes it, truncates the file and serializes the scope's tree into
    /// a new stream. Otherwise opens and registers a stream, then calls itself once, now taking the
    /// first branch.
    /// </summary>
    public void WriteJsonConfiguration(SiEConfigScope scope)
    {
      string path = string.Format("{0}\\{1}", (object) this.ConfigurationFilePath, (object) this.TranslateScopeToConfigFileName(scope));
      if (this.configFileStreams.ContainsKey(scope))
      {
        FileStream fileStream = this.configFileStreams[scope];
        fileStream.Close();
        File.WriteAllText(path, string.Empty);
        fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
        try
        {
          DataContractJsonSerializer contractJsonSerializer = new DataContractJsonSerializer(typeof (SiCConfigurationObject), (IEnumerable<Type>) new List<Type>()
          {
            typeof (SiCConfigurationArray),
            typeof (SiCConfigurationValue)
          });
          // Throws KeyNotFoundException if the scope has no tree.
          SiCConfigurationObject objectGraph = this.jsonConfiguration[scope];
          contractJsonSerializer.WriteObject((Stream) fileStream, (object) objectGraph);
          fileStream.Flush();
        }
        finally
        {
          fileStream.Dispose();
        }
        // The disposed stream stays in configFileStreams. A later call for the same scope closes
        // it again, which does nothing on a disposed FileStream, and rewrites the file.
        fileStream = (FileStream) null;
        GC.Collect();
      }
      else
      {
        try
        {
          FileStream fileStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite);
          if (!this.configFileStreams.ContainsKey(scope))
            this.configFileStreams.Add(scope, fileStream);
          // The recursion ends after one step because the scope is now registered.
          this.WriteJsonConfiguration(scope);
        }
        catch (IOException ex)
        {
          this.IsLocked = true;
        }
      }
    }

    /// <summary>
    /// An empty path returns the root. Every segment but the last must name an array child, and the
    /// last may name any node. For "Window/Size/Width" the walk goes root → "Window" → "Size" →
    /// "Width". The result is null if the scope, a segment or the last key is missing, or if an
    /// inner segment is a value. With duplicate keys the first match wins. path must not be null,
    /// because Split runs before the empty check.
    /// </summary>
    public SiCConfigurationObject GetConfigObject(string path, SiEConfigScope scope = SiEConfigScope.User)
    {
      SiCConfigurationObject configurationObject1 = (SiCConfigurationObject) null;
      string[] strArray = path.Split('/');
      if (this.jsonConfiguration.ContainsKey(scope))
      {
        SiCConfigurationObject configurationObject2 = this.jsonConfiguration[scope];
        if (string.IsNullOrEmpty(path))
        {
          configurationObject1 = configurationObject2;
        }
        else
        {
          for (int index = 0; index < strArray.Length; ++index)
          {
            string element = strArray[index];
            if (index < strArray.Length - 1)
            {
              SiCConfigurationArray configurationArray = configurationObject2 as SiCConfigurationArray;
              if (configurationArray != null)
              {
                configurationObject2 = Enumerable.FirstOrDefault<SiCConfigurationObject>(Enumerable.Where<SiCConfigurationObject>((IEnumerable<SiCConfigurationObject>) configurationArray.SubNodes, (Func<SiCConfigurationObject, bool>) (x => x.Key == element)));
                if (configurationObject2 == null)
                  break;
              }
              else
                break;
            }
            else if (configurationObject2 is SiCConfigurationArray)
            {
              SiCConfigurationArray configurationArray = configurationObject2 as SiCConfigurationArray;
              SiCConfigurationObject configurationObject3 = Enumerable.FirstOrDefault<SiCConfigurationObject>(Enumerable.Where<SiCConfigurationObject>((IEnumerable<SiCConfigurationObject>) configurationArray.SubNodes, (Func<SiCConfigurationObject, bool>) (x => x.Key == element)));
              if (configurationObject3 != null)
                configurationObject1 = configurationObject3;
            }
          }
        }
      }
      return configurationObject1;
    }

    /// <summary>
    /// Walks the path like GetConfigObject, creating any missing inner arrays, and appends config
    /// under the last segment. It throws ArgumentException if an inner segment is a value. It does
    /// not check for an existing node with the last key; SetConfigValue calls it only after
    /// GetConfigObject found no value there.
    /// </summary>
    private SiCConfigurationObject CreateNewConfigObject(string path, SiCConfigurationObject config, SiEConfigScope scope = SiEConfigScope.User)
    {
      SiCConfigurationObject configurationObject = (SiCConfigurationObject) null;
      string[] strArray = path.Split('/');
      if (!this.jsonConfiguration.ContainsKey(scope))
        this.jsonConfiguration.Add(scope, (SiCConfigurationObject) new SiCConfigurationArray()
        {
          Key = "root"
        });
      SiCConfigurationArray configurationArray = this.jsonConfiguration[scope] as SiCConfigurationArray;
      for (int index = 0; index < strArray.Length; ++index)
      {
        string element = strArray[index];
        if (index == strArray.Length - 1)
        {
          config.Key = element;
          configurationArray.SubNodes.Add(config);
          configurationObject = config;
        }
        else
        {
          SiCConfigurationObject configurationObject1 = Enumerable.FirstOrDefault<SiCConfigurationObject>(Enumerable.Where<SiCConfigurationObject>((IEnumerable<SiCConfigurationObject>) configurationArray.SubNodes, (Func<SiCConfigurationObject, bool>) (x => x.Key == element)));
          if (configurationObject1 is SiCConfigurationValue)
            throw new ArgumentException(string.Format("Trying to add subkey to key-value-pair. Path={0}, Scope={1}. Problem in {2}.", (object) path, (object) scope, (object) element));
          SiCConfigurationArray configurationArray1 = configurationObject1 as SiCConfigurationArray;
          if (configurationArray1 == null)
          {
            configurationArray1 = new SiCConfigurationArray()
            {
              Key = element
            };
            configurationArray.SubNodes.Add((SiCConfigurationObject) configurationArray1);
            configurationArray = configurationArray1;
          }
          else
            configurationArray = configurationArray1;
        }
      }
      return configurationObject;
    }

    /// <summary>
    /// Only found values are cached. A missing path, or one naming an array, returns null and is
    /// looked up again on every call.
    /// </summary>
    public string GetConfigValue(string path, SiEConfigScope scope)
    {
      string str = (string) null;
      if (this.configurationCache.ContainsKey(string.Format("{0}/{1}", (object) scope, (object) path)))
      {
        str = this.configurationCache[string.Format("{0}/{1}", (object) scope, (object) path)].Value;
      }
      else
      {
        SiCConfigurationValue configurationValue = this.GetConfigObject(path, scope) as SiCConfigurationValue;
        if (configurationValue != null)
        {
          this.configurationCache.Add(string.Format("{0}/{1}", (object) scope, (object) path), configurationValue);
          str = configurationValue.Value;
        }
      }
      return str;
    }

    /// <summary>
    /// A cached value is changed in place; a value found in the tree is cached and then changed.
    /// Otherwise a new value node is created along the path, with inner arrays added as needed, and
    /// cached. For "Window/Width" in User, a missing value makes an array "Window" holding a value
    /// "Width".
    /// </summary>
    public void SetConfigValue(string path, string value, SiEConfigScope scope)
    {
      if (this.configurationCache.ContainsKey(string.Format("{0}/{1}", (object) scope, (object) path)))
      {
        this.configurationCache[string.Format("{0}/{1}", (object) scope, (object) path)].Value = value;
      }
      else
      {
        SiCConfigurationValue configurationValue1 = this.GetConfigObject(path, scope) as SiCConfigurationValue;
        if (configurationValue1 != null)
        {
          this.configurationCache.Add(string.Format("{0}/{1}", (object) scope, (object) path), configurationValue1);
          configurationValue1.Value = value;
        }
        else
        {
          SiCConfigurationValue configurationValue2 = new SiCConfigurationValue();
          string[] strArray = path.Split('/');
          // The node's key is the last path segment. CreateNewConfigObject assigns the same key
          // again.
          string str = strArray[strArray.Length - 1];
          configurationValue2.Key = str;
          configurationValue2.Value = value;
          this.CreateNewConfigObject(path, (SiCConfigurationObject) configurationValue2, scope);
          this.configurationCache.Add(string.Format("{0}/{1}", (object) scope, (object) path), configurationValue2);
        }
      }
    }

    /// <summary>
    /// "A/B/C" splits into parent "A/B" and element "C"; a path without a slash uses the root as
    /// parent. Returns true only if a node was removed, since Remove with a null item finds nothing
    /// and returns false.
    /// </summary>
    public bool DeleteConfigSection(string path, SiEConfigScope scope)
    {
      bool flag = false;
      string elementName;
      string configPath;
      if (path.Contains("/"))
      {
        elementName = path.Substring(path.LastIndexOf('/') + 1);
        configPath = path.Substring(0, path.LastIndexOf('/'));
      }
      else
      {
        elementName = path;
        configPath = string.Empty;
      }
      SiCConfigurationArray configurationArray = this.GetConfigObject(configPath, scope) as SiCConfigurationArray;
      if (configurationArray != null)
      {
        SiCConfigurationObject item = Enumerable.FirstOrDefault<SiCConfigurationObject>(Enumerable.Where<SiCConfigurationObject>((IEnumerable<SiCConfigurationObject>) configurationArray.SubNodes, (Func<SiCConfigurationObject, bool>) (x => x.Key == elementName)));
        flag = configurationArray.SubNodes.Remove(item);
      }
      // Cache entries are dropped by prefix "{scope}/{path}", which also covers values inside a
      // deleted section. Entries of siblings with the same prefix are dropped too, and those are
      // fetched from the tree again on the next lookup. ToArray takes the keys first, because
      // removing from a Dictionary while enumerating it throws.
      foreach (string key in Enumerable.ToArray<string>(Enumerable.Select<KeyValuePair<string, SiCConfigurationValue>, string>(Enumerable.Where<KeyValuePair<string, SiCConfigurationValue>>((IEnumerable<KeyValuePair<string, SiCConfigurationValue>>) this.configurationCache, (Func<KeyValuePair<string, SiCConfigurationValue>, bool>) (x =>
      {
        return x.Key.StartsWith(string.Format("{0}/{1}", (object) scope, (object) path));
      })), (Func<KeyValuePair<string, SiCConfigurationValue>, string>) (x => x.Key))))
        this.configurationCache.Remove(key);
      return flag;
    }
  }
}
