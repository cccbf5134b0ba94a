/*
 * Holds one lazily created, process-wide ConfigurationManager. Its Init builds a
 * Microsoft.Extensions configuration from a required JSON file plus optional in-memory pairs, and
 * Configs reads from it.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.IO;

namespace Domain.Shared.Const
{
    public class ConfigurationManager
    {
        private static readonly Lazy<ConfigurationManager> _Instance = new Lazy<ConfigurationManager>(() => { return new ConfigurationManager(); });
        public static ConfigurationManager Instance => _Instance.Value;

        public Microsoft.Extensions.Configuration.IConfiguration Configuration { get; private set; }
        private ConfigurationManager()
        {

        }

        /// <summary>
        /// Each call replaces Configuration with a fresh build; with no path it uses
        /// appsettings.json in the current directory.
        /// </summary>
        public void Init(Dictionary<string, string> valuePairs = null, bool reloadOnchange = false, string path = null)
        {
            path = string.IsNullOrEmpty(path) ? System.IO.Path.Combine(Environment.CurrentDirectory, "appsettings.json") : path;
            ConfigurationBuilder builder = new ConfigurationBuilder();
            // A path not ending in "json" adds no file, which leaves only the in-memory pairs.
            if (path.EndsWith("json"))
            {
                // The reloadOnchange flag controls whether the file is reloaded on change; the file
                // is always required.
                builder.AddJsonFile(path, optional: false,reloadOnChange:reloadOnchange);
            }
            if (valuePairs != null)
            {
                // These are added after the file, so a pair overrides a file value with the same
                // key.
                builder.AddInMemoryCollection(valuePairs);
            }
            Configuration = builder.Build();
        }
    }
}
