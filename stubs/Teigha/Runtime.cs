// A stand-in for the ODA Teigha .NET SDK (Teigha.Runtime), holding only the members that
// MarkUsToDWG calls. The ODA activation is a licence check: this stand-in accepts no
// activation data, so every Services scope is refused.
namespace Teigha.Runtime
{
    using System.Collections.Concurrent;

    /// <summary>
    /// The error that the SDK throws.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The scope in which the SDK works. It opens only after a valid activation, which this
    /// stand-in never has.
    /// </summary>
    public class Services : System.IDisposable
    {
        /// <summary>
        /// Takes the licensee's activation data. The stand-in holds no licence and accepts none.
        /// </summary>
        public static void odActivate(string userInfo, string userSignature)
        {
        }

        public Services()
        {
            throw new Exception("The ODA activation was refused: this stand-in for the ODA SDK holds no licence.");
        }

        public void Dispose()
        {
        }
    }

    public class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    /// <summary>
    /// Loads the SDK's modules. The stand-in has none to load.
    /// </summary>
    public class DynamicLinker
    {
        public void LoadModule(string moduleName, bool silent, bool loadDependencies)
        {
        }
    }

    /// <summary>
    /// The root of the SDK's classes. GetClass gives one RXClass per type, so classes compare with ==.
    /// </summary>
    public class RXObject
    {
        private static readonly ConcurrentDictionary<System.Type, RXClass> classes =
            new ConcurrentDictionary<System.Type, RXClass>();

        public static RXClass GetClass(System.Type type)
        {
            return classes.GetOrAdd(type, t => new RXClass(t.Name));
        }
    }

    public class RXClass
    {
        public RXClass(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Teigha.GraphicsInterface
{
    using Teigha.Runtime;

    /// <summary>
    /// The base of everything that can be drawn.
    /// </summary>
    public class Drawable : RXObject
    {
    }
}

namespace Teigha.Colors
{
    /// <summary>
    /// An entity or layer colour.
    /// </summary>
    public class Color
    {
        public System.Drawing.Color ColorValue { get; private set; }

        public static Color FromColor(System.Drawing.Color color)
        {
            return new Color { ColorValue = color };
        }
    }
}
