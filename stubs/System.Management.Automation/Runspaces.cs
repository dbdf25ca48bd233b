// Stand-in for the runspace and pipeline members of Windows PowerShell's
// System.Management.Automation.Runspaces that the wizard calls. A pipeline runs the Exchange
// snap-in's Get- and Set- commands (Exchange.cs) when its runspace was created with that snap-in;
// it runs nothing else.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Management.Automation.Runspaces
{
    public enum RunspaceState
    {
        BeforeOpen,
        Opening,
        Opened,
        Closed,
        Closing,
        Broken
    }

    public class RunspaceStateInfo
    {
        internal RunspaceState state = RunspaceState.BeforeOpen;

        public RunspaceState State
        {
            get { return state; }
        }
    }

    public class RunspaceConfiguration
    {
        internal string snapInName;

        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }

        /// <summary>
        /// Only the snap-in that the organization's data names is installed.
        /// </summary>
        public PSSnapInInfo AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
            if (!Exchange.IsSnapInInstalled(name))
                throw new PSSnapInException("The Windows PowerShell snap-in '" + name + "' is not installed on this machine.");

            snapInName = name;
            return new PSSnapInInfo(name);
        }
    }

    public static class RunspaceFactory
    {
        public static Runspace CreateRunspace()
        {
            // A runspace made without a configuration runs no command at all here, as Invoke
            // throws for each one, unlike PowerShell, whose default runspace has the built-in
            // cmdlets.
            return new Runspace(null);
        }

        public static Runspace CreateRunspace(RunspaceConfiguration runspaceConfiguration)
        {
            return new Runspace(runspaceConfiguration);
        }
    }

    public class Runspace : IDisposable
    {
        private RunspaceStateInfo stateInfo = new RunspaceStateInfo();
        internal RunspaceConfiguration configuration;

        internal Runspace(RunspaceConfiguration runspaceConfiguration)
        {
            configuration = runspaceConfiguration;
        }

        public RunspaceStateInfo RunspaceStateInfo
        {
            get { return stateInfo; }
        }

        public void Open()
        {
            if (stateInfo.state != RunspaceState.BeforeOpen)
                throw new InvalidOperationException("The runspace state is not valid for this operation.");
            stateInfo.state = RunspaceState.Opened;
        }

        public Pipeline CreatePipeline()
        {
            if (stateInfo.state != RunspaceState.Opened)
                throw new InvalidOperationException("The runspace is not opened.");
            return new Pipeline(this);
        }

        public void Dispose()
        {
            stateInfo.state = RunspaceState.Closed;
        }
    }

    public class Pipeline : IDisposable
    {
        private CommandCollection commands = new CommandCollection();
        private PipelineReader<object> error = new PipelineReader<object>();
        private Runspace runspace;

        internal Pipeline(Runspace owner)
        {
            runspace = owner;
        }

        public CommandCollection Commands
        {
            get { return commands; }
        }

        public PipelineReader<object> Error
        {
            get { return error; }
        }

        /// <summary>
        /// A closed runspace or a command that is not there throws; an object that is not found is
        /// an error record.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            if (runspace.RunspaceStateInfo.State != RunspaceState.Opened)
                throw new InvalidOperationException("The runspace is not opened.");
            Collection<PSObject> results = new Collection<PSObject>();
            // Each command runs on its own and adds its objects to one results collection; real
            // PowerShell passes each command's output to the next as pipeline input and lets a
            // pipeline be invoked only once, while this one can be run again.
            foreach (Command command in commands)
            {
                // An unknown command throws a plain Exception here, where PowerShell throws
                // CommandNotFoundException.
                if (runspace.configuration == null || runspace.configuration.snapInName == null || !Exchange.Run(command, results, error))
                    throw new Exception("The term '" + command.CommandText + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            }
            return results;
        }

        public void Dispose()
        {
        }
    }

    public class PipelineReader<T>
    {
        private Queue<T> items = new Queue<T>();

        internal void Write(T item)
        {
            items.Enqueue(item);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public Collection<T> Read(int count)
        {
            Collection<T> read = new Collection<T>();
            while (count-- > 0 && items.Count > 0)
                read.Add(items.Dequeue());
            return read;
        }
    }

    public class CommandCollection : Collection<Command>
    {
    }

    public class Command
    {
        private string commandText;
        private CommandParameterCollection parameters = new CommandParameterCollection();

        public Command(string command)
        {
            commandText = command;
        }

        public string CommandText
        {
            get { return commandText; }
        }

        public CommandParameterCollection Parameters
        {
            get { return parameters; }
        }
    }

    public class CommandParameter
    {
        private string name;
        private object value;

        public CommandParameter(string name)
        {
            this.name = name;
        }

        public CommandParameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public object Value
        {
            get { return value; }
        }
    }

    public class CommandParameterCollection : Collection<CommandParameter>
    {
    }
}
