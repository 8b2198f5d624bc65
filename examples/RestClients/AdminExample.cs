using System;
using System.Collections.Generic;
using Accelerator = Neurotec.Accelerator.Admin.Rest;
using Cluster = Neurotec.Cluster.Admin.Rest;

namespace RestClients
{
    /// <summary>
    /// Admin REST clients: the biographic attribute schema through the accelerator client,
    /// then the task list through the cluster client.
    /// </summary>
    public static class AdminExample
    {
        public static void Run(string baseUrl)
        {
            var schemaApi = new Accelerator.Api.BiographicAttributesAdminApi(baseUrl);
            Console.WriteLine("Biographic attributes before: " + schemaApi.GetBiographicAttributes().Count);
            var schema = new List<Accelerator.Model.BiographicAttribute> {
                new Accelerator.Model.BiographicAttribute("Age", Accelerator.Model.BiographicAttribute.TypeEnum.INT),
                new Accelerator.Model.BiographicAttribute("Country", Accelerator.Model.BiographicAttribute.TypeEnum.STRING)
            };
            Accelerator.Model.Task job = schemaApi.SetBiographicAttributes(schema);
            Console.WriteLine("Schema replaced by task " + job.Id + " (" + job.Status + ")");
            foreach (Accelerator.Model.BiographicAttribute attribute in schemaApi.GetBiographicAttributes())
                Console.WriteLine("  " + attribute.Name + ": " + attribute.Type);

            var tasksApi = new Cluster.Api.AdminTasksApi(baseUrl);
            foreach (Cluster.Model.Task task in tasksApi.GetTasks(sort: "createdAt"))
                Console.WriteLine("Task " + task.Id + " by " + task.Username + ": " + task.Description + " (" + task.Status + ", ended " + task.EndedAt + ")");
        }
    }
}
