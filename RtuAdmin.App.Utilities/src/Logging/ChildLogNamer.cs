using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;

namespace RtuAdmin.App.Utilities.Logging
{
    public class ChildLogNamer
    {
        /// <summary>
        /// Gives "Foo#12345" for a MyApp.Foo instance. The hash code tells apart loggers of the
        /// same class, but is not guaranteed unique.
        /// </summary>
        public static string GetSimpleClassNameAndHashCodeFor(object objectThatLogs)
        {
            string name = objectThatLogs.GetType() + "";
            string[] split = name.Split('.');
            string classNameWithoutNamespace = split[split.Length - 1];
            string newLogName = classNameWithoutNamespace + "#" + objectThatLogs.GetHashCode();
            return newLogName;
        }

        /// <summary>
        /// Gives the C# spelling of a type, e.g. "System.Collections.Generic.List&lt;int&gt;"
        /// instead of the CLR name "List`1".
        /// </summary>
        public static string GetCsharpTypeName(System.Type type)
        {
            // get C#-parsing CodeDOM provider
            CodeDomProvider provider = CodeDomProvider.CreateProvider("C#");

            // build a type reference expression that can be used for 
            // CodeDOM generation
            CodeTypeReferenceExpression reference =
                new CodeTypeReferenceExpression(new CodeTypeReference(type));

            // generate code for reference expression using 
            // this CodeDOM provider
            using (StringWriter writer = new StringWriter())
            {
                provider.GenerateCodeFromExpression(reference, writer, new CodeGeneratorOptions());


                return writer.GetStringBuilder().ToString();
            }
        }
    }
}
