// Stand-in for the host CMS kernel's pipelines: runs the processors listed for a pipeline in the
// app's <pipelines> config section (declared with this class as its handler), calling Process(args).
namespace Sitecore.Pipelines
{
  using System;
  using System.Configuration;
  using System.Xml;

  public class PipelineArgs
  {
  }

  public class CorePipeline : IConfigurationSectionHandler
  {
    public static void Run(string pipelineName, PipelineArgs args)
    {
      var section = ConfigurationManager.GetSection("pipelines") as XmlNode;
      if (section == null)
      {
        return;
      }

      foreach (XmlElement processor in section.SelectNodes(pipelineName + "/processor"))
      {
        var type = Type.GetType(processor.GetAttribute("type"), true);
        type.GetMethod("Process").Invoke(Activator.CreateInstance(type), new object[] { args });
      }
    }

    public object Create(object parent, object configContext, XmlNode section)
    {
      return section;
    }
  }
}
