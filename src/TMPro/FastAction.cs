/*
 * Holds ordered sets of callbacks taking zero to three arguments, with one class per arity and the
 * same code in each. A linked list keeps insertion order for Call, and a dictionary from delegate
 * to list node turns duplicate checks and removals into lookups instead of list scans. Call copes
 * with handlers that unregister themselves while it runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



namespace TMPro
{
	public class FastAction {
		/// <summary>
		/// The list keeps call order and lookup maps each delegate to its node; Add and Remove
		/// update both so they stay in step.
		/// </summary>
		private LinkedList<System.Action> delegates = new LinkedList<System.Action>();
		private Dictionary<System.Action, LinkedListNode<System.Action>> lookup = new Dictionary<System.Action, LinkedListNode<System.Action>>();

		public void Add(System.Action rhs) {
			// Equal delegates, meaning the same method and target, count as one: a repeat Add does
			// nothing, and a single Remove unregisters it. A null delegate throws from the
			// dictionary.
			if (lookup.ContainsKey(rhs) == true)
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}

		public void Remove(System.Action rhs) {
			LinkedListNode<System.Action> node = null;
			// Removing a delegate that was never added, or was already removed, does nothing.
			if (lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}

		public void Call() {
			// Walks from First in insertion order and reads Next after each call, or the node that
			// followed before the call if the current one was removed. An empty list calls nothing.
			LinkedListNode<Action> current = delegates.First;
			while (current != null) {
				LinkedListNode<Action> next = current.Next;
				current.Value();
				current = current.List != null ? current.Next : next;
			}


		}

	}
	public class FastAction<A> {
		private LinkedList<System.Action<A>> delegates = new LinkedList<System.Action<A>>();
		private Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>> lookup = new Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>>();

		public void Add(System.Action<A> rhs) {
			if (lookup.ContainsKey(rhs) == true)
				return;

			lookup[rhs] = delegates.AddLast(rhs);
		}
	
		public void Remove(System.Action<A> rhs) {
			LinkedListNode<System.Action<A>> node = null;
			if (lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
	
		public void Call(A a) {
			LinkedListNode<Action<A>> current = delegates.First;
			while (current != null) {
				LinkedListNode<Action<A>> next = current.Next;
				current.Value(a);
				// Same walk as the parameterless Call; a handler added during the walk is appended
				// and is reached in this same call while the current node stays in the list.
				current = current.List != null ? current.Next : next;
			}
		
		
		}

	}
	public class FastAction<A,B> {
		private LinkedList<System.Action<A,B>> delegates = new LinkedList<System.Action<A,B>>();
		private Dictionary<System.Action<A,B>, LinkedListNode<System.Action<A,B>>> lookup = new Dictionary<System.Action<A,B>, LinkedListNode<System.Action<A,B>>>();
		
		public void Add(System.Action<A,B> rhs) {
			if (lookup.ContainsKey(rhs) == true)
				return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(System.Action<A,B> rhs) {
			LinkedListNode<System.Action<A,B>> node = null;
			if (lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		/// <summary>
		/// Both arguments are passed unchanged to every handler in insertion order, including
		/// handlers added during the call.
		/// </summary>
		public void Call(A a, B b) {
			LinkedListNode<Action<A,B>> current = delegates.First;
			while (current != null) {
				LinkedListNode<Action<A,B>> next = current.Next;
				current.Value(a,b);
				current = current.List != null ? current.Next : next;
			}
			
			
		}
		
	}
	public class FastAction<A,B,C> {
		private LinkedList<System.Action<A,B,C>> delegates = new LinkedList<System.Action<A,B,C>>();
		private Dictionary<System.Action<A,B,C>, LinkedListNode<System.Action<A,B,C>>> lookup = new Dictionary<System.Action<A,B,C>, LinkedListNode<System.Action<A,B,C>>>();
		
		public void Add(System.Action<A,B,C> rhs) {
			if (lookup.ContainsKey(rhs) == true)
				return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}
		
		public void Remove(System.Action<A,B,C> rhs) {
			LinkedListNode<System.Action<A,B,C>> node = null;
			if (lookup.TryGetValue(rhs, out node)) {
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a, B b, C c) {
			LinkedListNode<Action<A,B,C>> current = delegates.First;
			while (current != null) {
				LinkedListNode<Action<A,B,C>> next = current.Next;
				current.Value(a,b,c);
				current = current.List != null ? current.Next : next;
			}
			
			
		}
		
	}
}
