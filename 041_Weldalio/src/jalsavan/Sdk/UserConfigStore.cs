using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;

namespace Jalsavan.Sdk
{
    /// <summary>
    /// The user's configuration models, one instance per model type, each kept in
    /// Directory\&lt;type name&gt;.json (or under a name of its own, for a type kept more than once).
    /// Get loads a model on first use (a new model when the file is
    /// missing or unreadable); Set and SetProperty save it at once. Subscribers of a property
    /// (named by a selector such as s => s.CrossFloat.CrossFloatStatus) are called after
    /// SetProperty changes it, and after Set replaces the model whose property they watch.
    /// </summary>
    public class UserConfigStore
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, object> models = new Dictionary<string, object>();
        private readonly Dictionary<string, List<Action>> subscribers = new Dictionary<string, List<Action>>();

        public UserConfigStore(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; }

        public T Get<T>() where T : class, new() => Get<T>(typeof(T).Name);

        public T Get<T>(string name) where T : class, new()
        {
            lock (sync)
            {
                if (models.TryGetValue(name, out var model))
                {
                    return (T)model;
                }

                var loaded = Load<T>(name) ?? new T();
                models[name] = loaded;
                return loaded;
            }
        }

        public bool Set<T>(T model) where T : class, new() => Set(model, typeof(T).Name);

        /// <summary>Whether a model of the type has been saved (its file exists).</summary>
        public bool IsSaved<T>() where T : class => File.Exists(FileOf(typeof(T).Name));

        public bool Set<T>(T model, string name) where T : class, new()
        {
            bool saved;
            lock (sync)
            {
                models[name] = model;
                saved = Save(model, name);
            }

            Notify(typeof(T).FullName + ":");
            return saved;
        }

        public TProperty GetProperty<T, TProperty>(Expression<Func<T, TProperty>> selector) where T : class, new()
        {
            return selector.Compile()(Get<T>());
        }

        public bool SetProperty<T, TProperty>(Expression<Func<T, TProperty>> selector, TProperty value) where T : class, new()
        {
            var model = Get<T>();
            var members = Path(selector);
            object owner = model;
            for (int i = 0; i < members.Count - 1; i++)
            {
                owner = Read(owner, members[i]);
                if (owner == null)
                {
                    return false;
                }
            }

            bool saved;
            lock (sync)
            {
                Write(owner, members[members.Count - 1], value);
                saved = Save(model, typeof(T).Name);
            }

            Notify(Key(selector));
            return saved;
        }

        public void Subscribe<T, TProperty>(Expression<Func<T, TProperty>> selector, Action handler)
        {
            lock (sync)
            {
                var key = Key(selector);
                if (!subscribers.TryGetValue(key, out var list))
                {
                    subscribers[key] = list = new List<Action>();
                }

                list.Add(handler);
            }
        }

        public void Unsubscribe<T, TProperty>(Expression<Func<T, TProperty>> selector, Action handler)
        {
            lock (sync)
            {
                if (subscribers.TryGetValue(Key(selector), out var list))
                {
                    list.Remove(handler);
                }
            }
        }

        private string FileOf(string name) => System.IO.Path.Combine(Directory, name + ".json");

        private T Load<T>(string name) where T : class
        {
            var file = FileOf(name);
            if (!File.Exists(file))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(File.ReadAllText(file));
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error($"ConfigAccessor: {file} unreadable, defaults used: {ex.Message}");
                return null;
            }
        }

        private bool Save(object model, string name)
        {
            var file = FileOf(name);
            try
            {
                System.IO.Directory.CreateDirectory(Directory);
                File.WriteAllText(file, JsonConvert.SerializeObject(model, Formatting.Indented));
                return true;
            }
            catch (Exception ex)
            {
                Weldalio.Core.Protocols.Logger.Error($"ConfigAccessor: {file} not saved: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Calls the subscribers of the key, and of every property under it (a model key ends in ':').
        /// </summary>
        private void Notify(string key)
        {
            var handlers = new List<Action>();
            lock (sync)
            {
                foreach (var pair in subscribers)
                {
                    if (pair.Key == key || (key.EndsWith(":") && pair.Key.StartsWith(key)))
                    {
                        handlers.AddRange(pair.Value);
                    }
                }
            }

            foreach (var handler in handlers)
            {
                handler();
            }
        }

        private static string Key<T, TProperty>(Expression<Func<T, TProperty>> selector)
        {
            var names = new List<string>();
            foreach (var member in Path(selector))
            {
                names.Add(member.Name);
            }

            return typeof(T).FullName + ":" + string.Join(".", names);
        }

        private static List<MemberInfo> Path<T, TProperty>(Expression<Func<T, TProperty>> selector)
        {
            var members = new List<MemberInfo>();
            var body = selector.Body;
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            while (body is MemberExpression member)
            {
                members.Insert(0, member.Member);
                body = member.Expression;
            }

            if (members.Count == 0 || !(body is ParameterExpression))
            {
                throw new ArgumentException("the selector must name a property of the model", nameof(selector));
            }

            return members;
        }

        private static object Read(object owner, MemberInfo member) =>
            member is PropertyInfo property ? property.GetValue(owner) : ((FieldInfo)member).GetValue(owner);

        private static void Write(object owner, MemberInfo member, object value)
        {
            if (member is PropertyInfo property)
            {
                property.SetValue(owner, value);
            }
            else
            {
                ((FieldInfo)member).SetValue(owner, value);
            }
        }
    }
}
