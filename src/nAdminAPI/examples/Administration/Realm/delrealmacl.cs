/*
 * Removes the access-control entry for the subject "user@host" from the realm named on the command
 * line and, when -r is given, from realm nodes found below it. The constructor drives the whole
 * run: it parses arguments, opens a realm node session, checks authorisation, waits for the
 * namespace, removes the entry and optionally walks the tree. The name and host fields hold the
 * subject string shared by every removal and by dump. Child realms reached from a realm node go
 * through traverse, while realms inside containers go through searchNode.
 */
using System;
using com.lanritro.nirvana.client;
using com.lanritro.nirvana.nAdminAPI;
namespace com.lanritro.nirvana.nAdminAPI.apps
{
	public class delrealmacl
	{
		private string realm;
		private string name;
		private string host;
		private bool recursive;
		private nSessionAttributes attr;
		private nRealmNode node;
		
		public delrealmacl(string[] args)
		{
			try
			{
				getOptions(args);
				Console.WriteLine("Connecting to " + realm);
				attr = new nSessionAttributes(realm);
				node = new nRealmNode(attr);
				if (!node.isAuthorised())
				{
					Console.WriteLine("User not authorised on this node " + realm);
					return ;
				}
				// Happens before traverse, which enumerates this node's children.
				node.waitForEntireNameSpace();
				Console.WriteLine("Removing entry for " + name + "@" + host);
				node.removeRealmACLEntry(new nRealmACLEntry(name + "@" + host));
				Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
				Console.WriteLine("Removed ACL entry for " + node.Name);
				Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
				dump();
				if (recursive)
				{
					traverse(node);
				}
				// Not reached when authorisation fails or any step above throws, so the node is
				// then left open.
				node.close();
			}
			catch (Exception e)
			{
				// Only the stack trace is printed, and Main still exits with status 0.
				Console.WriteLine(e.StackTrace);
			}
		}
		
		/// <summary>
		/// Recurses depth-first through nested realm nodes and always returns null. A failed
		/// removal on one node is caught per node, so the walk continues with the rest.
		/// </summary>
		public virtual nRealmNode traverse(nRealmNode p_node)
		{
			System.Collections.IEnumerator en = p_node.getNodes();
			while (en.MoveNext())
			{
				System.Object n = en.Current;
				if (n is nRealmNode)
				{
					nRealmNode comp = (nRealmNode) n;
					try
					{
						comp.removeRealmACLEntry(new nRealmACLEntry(name + "@" + host));
					}
					catch (Exception e)
					{
						Console.WriteLine(e.StackTrace);
					}
					Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
					Console.WriteLine("Removed ACL entry for " + comp.Name);
					Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
					dump();
					traverse(comp);
				}
				else if (n is nContainer)
				{
					// Realm nodes inside a container are handled by searchNode only, and their own
					// children are not traversed further.
					searchNode(((nContainer) n).getNodes());
				}
			}
			return null;
		}
		
		/// <summary>
		/// Reads the node's ACL, removes the subject, then writes the ACL back. An exception from
		/// the enumerator ends the walk of this container and its nested ones.
		/// </summary>
		private void  searchNode(System.Collections.IEnumerator p_nodes)
		{
			try
			{
				while (p_nodes.MoveNext())
				{
					System.Object n = p_nodes.Current;
					if (n is nRealmNode)
					{
						nRealmNode comp = (nRealmNode) n;
						try
						{
							nACL acl = comp.getACLs();
							acl.remove(name + "@" + host);
							comp.setACLs(acl);
						}
						catch (Exception e)
						{
							Console.WriteLine(e.StackTrace);
						}
						Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
						Console.WriteLine("Removed ACL entry for " + comp.Name);
						Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
						dump();
					}
					else if (n is nContainer)
					{
						searchNode(((nContainer) n).getNodes());
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.StackTrace);
			}
		}
		
		/// <summary>
		/// Replaces the subject that later removals build as name + "@" + host.
		/// </summary>
		public virtual void  setSubject(string p_name, string p_host)
		{
			name = p_name;
			host = p_host;
		}
		
		public virtual void  dump()
		{
			Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
			Console.WriteLine("NAME                   : " + name);
			Console.WriteLine("HOST                   : " + host);
			Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
		}
		
		/// <summary>
		/// The first three arguments are positional, and fewer than three exits with status 1. A
		/// "-r" anywhere sets recursive, so "r1 bob h1 -r" recurses, but "-r bob h1" also takes
		/// "-r" as the realm.
		/// </summary>
		public virtual void  getOptions(string[] args)
		{
			if (args == null || args.Length < 3)
			{
				Usage();
				Environment.Exit(1);
			}
			realm = args[0];
			if (realm == null)
			{
				Usage();
				Environment.Exit(1);
			}
			name = args[1];
			if (name == null)
			{
				Usage();
				Environment.Exit(1);
			}
			host = args[2];
			if (host == null)
			{
				Usage();
				Environment.Exit(1);
			}
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].Equals("-r"))
				{
					recursive = true;
				}
			}
		}
		
		private static void  Main(string[] args)
		{
			new delrealmacl(args);
			Environment.Exit(0);
		}
		
		private static void  Usage()
		{
			Console.WriteLine("Usage ...\n");
			Console.WriteLine("ndelrealmacl <rname> <user> <host> [-r] \n");
			Console.WriteLine("<Required Arguments> \n");
			Console.WriteLine("<rname> - the rname of the server to connect to");
			Console.WriteLine("<user> - User name parameter to delete the realm ACL entry from");
			Console.WriteLine("<host> - Host name parameter to delete the realm ACL entry from");
			Console.WriteLine("\n[Optional Arguments] \n");
			Console.WriteLine("[-r] - Specifies whether recursive traversal of the namespace should be done");
		}
	}
}
