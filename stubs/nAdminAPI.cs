// Stand-in for the Nirvana client and admin API and for the realm server. The rname is the path of a text file
// that holds the realm, one node a line: "<path> realm|container [<user>@<host> ...]". The first line is the realm
// connected to; a node's parent is the node whose path is its own up to its last "/".
using System;
using System.Collections.Generic;
using System.IO;
namespace com.lanritro.nirvana.client
{
	public class nSessionAttributes
	{
		internal string rname;
		
		public nSessionAttributes(string p_rname)
		{
			rname = p_rname;
		}
	}
}
namespace com.lanritro.nirvana.nAdminAPI
{
	public class nContainer
	{
		internal System.Collections.ArrayList nodes = new System.Collections.ArrayList();
		
		public string Name { get; internal set; }
		
		public virtual System.Collections.IEnumerator getNodes()
		{
			return nodes.GetEnumerator();
		}
	}
	
	public class nRealmNode : nContainer
	{
		private FileStream file;
		private List<string> lines;
		private int line;
		private nACL acl;
		
		public nRealmNode(com.lanritro.nirvana.client.nSessionAttributes p_attr)
		{
			file = new FileStream(p_attr.rname, FileMode.Open);
			lines = new List<string>(new StreamReader(file).ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries));
			read(0);
		}
		
		private nRealmNode(FileStream p_file, List<string> p_lines, int p_line)
		{
			file = p_file;
			lines = p_lines;
			read(p_line);
		}
		
		private void  read(int p_line)
		{
			line = p_line;
			string[] words = lines[line].Split(' ');
			Name = words[0];
			acl = new nACL(words[2..]);
		}
		
		public virtual bool isAuthorised()
		{
			foreach (string subject in acl.subjects)
			{
				string[] parts = subject.Split('@');
				if ((parts[0] == "*" || parts[0] == Environment.UserName) && (parts[1] == "*" || parts[1] == Environment.MachineName))
				{
					return true;
				}
			}
			return false;
		}
		
		public virtual void  waitForEntireNameSpace()
		{
			Dictionary<string, nContainer> paths = new Dictionary<string, nContainer>();
			paths[Name] = this;
			for (int i = 1; i < lines.Count; i++)
			{
				string[] words = lines[i].Split(' ');
				nContainer n = words[1] == "realm" ? new nRealmNode(file, lines, i) : new nContainer { Name = words[0] };
				paths[words[0].Substring(0, words[0].LastIndexOf('/'))].nodes.Add(n);
				paths[words[0]] = n;
			}
		}
		
		public virtual void  removeRealmACLEntry(nRealmACLEntry p_entry)
		{
			acl.remove(p_entry.subject);
			write();
		}
		
		public virtual nACL getACLs()
		{
			return new nACL(acl.subjects);
		}
		
		public virtual void  setACLs(nACL p_acl)
		{
			acl = p_acl;
			write();
		}
		
		private void  write()
		{
			lines[line] = (Name + " realm " + string.Join(" ", acl.subjects)).TrimEnd();
			file.SetLength(0);
			file.Write(System.Text.Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n"));
			file.Flush();
		}
		
		public virtual void  close()
		{
			file.Close();
		}
	}
	
	public class nACL
	{
		internal List<string> subjects;
		
		internal nACL(IEnumerable<string> p_subjects)
		{
			subjects = new List<string>(p_subjects);
		}
		
		public virtual void  remove(string p_subject)
		{
			subjects.Remove(p_subject);
		}
	}
	
	public class nRealmACLEntry
	{
		internal string subject;
		
		public nRealmACLEntry(string p_subject)
		{
			subject = p_subject;
		}
	}
}
