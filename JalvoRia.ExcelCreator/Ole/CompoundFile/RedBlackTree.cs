/*
 * Keeps values ordered by CompareTo in a red-black tree whose recursive insert and delete rebuild
 * each child link on the way back up. A shared change flag carries the pending fix from a child
 * call to its caller. After an insert it means a red-red pair may still need fixing; after a
 * delete it means the returned subtree lost one black level. Balance serves Insert, BalanceLeft
 * and BalanceRight serve Delete, and both public methods repaint the root black. Search walks down
 * in a loop, and Nodes lists values in ascending order.
 */
using System;
using System.Collections.Generic;

namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// Values that are equal by CompareTo are stored once; inserting an equal value overwrites the
    /// stored one.
    /// </summary>
    internal class RedBlackTree<T> where T : IComparable<T>
    {
        /// <summary>
        /// Null when the tree is empty; each public operation stores back the subtree root that its
        /// recursive call returns.
        /// </summary>
        private Node<T> root = null;

        /// <summary>
        /// DeleteMax sets this to the node it unlinked, and Delete reads it right after to copy
        /// that node's value into the node being removed.
        /// </summary>
        private Node<T> leftMaxNode;
        /// <summary>
        /// Every operation sets this at the bottom of its recursion (null slot, match or max node)
        /// before any balancing step reads it on the way up.
        /// </summary>
        private bool change;

        #region red-black balancing operation

        /// <summary>
        /// Raises node.right into node's place and returns it as the new subtree root. node.right
        /// must not be null, colors are untouched, and the caller must store the result in the
        /// parent link.
        /// </summary>
        private Node<T> RotateLeft(Node<T> node)
        {
            Node<T> right_node = node.right;
            node.right = right_node.left;
            right_node.left = node;

            return right_node;
        }

        private Node<T> RotateRight(Node<T> node)
        {
            Node<T> left_node = node.left;
            node.left = left_node.right;
            left_node.right = node;

            return left_node;
        }

        /// <summary>
        /// Double rotation: node.left.right becomes the subtree top, with the old left child and
        /// node as its children.
        /// </summary>
        private Node<T> RotateLeftRight(Node<T> node)
        {
            node.left = this.RotateLeft(node.left);

            return this.RotateRight(node);
        }

        private Node<T> RotateRightLeft(Node<T> node)
        {
            node.right = this.RotateRight(node.right);

            return this.RotateLeft(node);
        }

        /// <summary>
        /// if node is red, return true.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool IsRed(Node<T> node)
        {
            return node != null && node.color == ColorFlag.Red;
        }

        private bool IsBlack(Node<T> node)
        {
            // Null is not black here, so a missing sibling fails every IsBlack test in the delete
            // fixes.
            return node != null && node.color == ColorFlag.Black;
        }

        #endregion red-black balancing operation


        /// <summary>
        /// Set the new value to the tree. 
        /// </summary>
        /// <param name="value"></param>
        internal void Insert(T value)
        {
            this.root = this.Insert(this.root, value);
            // Balance can return a red top, for example the very first insert returns a new red
            // node. Painting the root black changes no path's black count relative to the others.
            this.root.color = ColorFlag.Black;
        }

        private Node<T> Insert(Node<T> node, T value)
        {
            // Add the new node to the terminal of the current tree.
            if (node == null)
            {
                // A new node is red so no black count changes; change=true asks each caller above
                // to check for a red parent.
                this.change = true;
                return new Node<T>(value, ColorFlag.Red);
            }

            int c = value.CompareTo(node.value);
            // An equal value replaces the stored one without adding a node, and change=false stops
            // all rebalancing on the way up.
            if (c == 0)
            {
                // already exist.
                this.change = false;
                node.value = value;
                return node;
            }
            else if (c < 0)
            {
                node.left = this.Insert(node.left, value);
            }
            else
            {
                node.right = this.Insert(node.right, value);
            }

            return this.Balance(node);
        }

        /// <summary>
        /// 赤黒木のバランスを取る
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private Node<T> Balance(Node<T> node)
        {
            if (!this.change)
            {
                return node;
            }

            // a red node leaves the rebalancing to its black parent
            if (node.color == ColorFlag.Red)
            {
                return node;
            }

            // Each case finds a red child with a red child below it. The rotation raises the
            // middle of the three values, which stays red with two black children, and change
            // stays true because its own parent may be red.
            if (this.IsRed(node.left) && this.IsRed(node.left.left))
            {
                node = this.RotateRight(node);
                node.left.color = ColorFlag.Black;
            }
            else if (this.IsRed(node.left) && this.IsRed(node.left.right))
            {
                node = this.RotateLeftRight(node);
                node.left.color = ColorFlag.Black;
            }
            else if (this.IsRed(node.right) && this.IsRed(node.right.left))
            {
                node = this.RotateRightLeft(node);
                node.right.color = ColorFlag.Black;
            }
            else if (this.IsRed(node.right) && this.IsRed(node.right.right))
            {
                // For example, inserting 1, 2, 3 in order: at node 1 both 2 and 3 are red, so 2
                // rises with 1 and 3 black below it, and Insert then paints 2 black.
                node = this.RotateLeft(node);
                node.right.color = ColorFlag.Black;
            }
            else
            {
                // the balance collapse don't need it.
                this.change = false;
            }

            return node;
        }

        /// <summary>
        /// 引数で指定された値をもつnodeを木から削除する
        /// </summary>
        /// <param name="value"></param>
        internal void Delete(T value)
        {
            // A value that is not present reaches a null link, which sets change=false, so the
            // tree is left unchanged.
            this.root = this.Delete(this.root, value);

            if (this.root != null)
            {
                // The new root can be red, for example when the old root had no left child and its
                // red right child took its place.
                this.root.color = ColorFlag.Black;
            }
        }

        private Node<T> Delete(Node<T> node, T value)
        {
            if (node == null)
            {
                this.change = false;
                return null;
            }

            int c = value.CompareTo(node.value);
            if (c == 0)
            {
                // With no left child, the right subtree takes the node's place. Removing a red
                // node keeps every black count; removing a black node leaves this side one black
                // short, which change=true reports.
                if (node.left == null)
                {
                    if (this.IsRed(node))
                    {
                        this.change = false;
                    }
                    else if (this.IsBlack(node))
                    {
                        this.change = true;
                    }

                    return node.right;
                }
                else
                {
                    // The largest value of the left subtree is unlinked instead and copied here.
                    // For example, deleting 5 whose left subtree holds 2 and 4 unlinks 4's node,
                    // and 5's node then holds 4.
                    node.left = this.DeleteMax(node.left);
                    node.value = this.leftMaxNode.value;
                    return this.BalanceLeft(node);
                }
            }
            else if (c < 0)
            {
                node.left = this.Delete(node.left, value);
                return this.BalanceLeft(node);
            }
            else
            {
                node.right = this.Delete(node.right, value);
                return this.BalanceRight(node);
            }
        }

        /// <summary>
        /// Follows right links to the largest node, replaces it with its left child and records it
        /// in leftMaxNode. change then reports whether a black node was removed.
        /// </summary>
        private Node<T> DeleteMax(Node<T> node)
        {
            if (node.right != null)
            {
                node.right = this.DeleteMax(node.right);
                return this.BalanceRight(node);
            }
            else
            {
                this.leftMaxNode = node;
                if (this.IsRed(node))
                {
                    this.change = false;
                }
                else if (this.IsBlack(node))
                {
                    this.change = true;
                }

                return node.left;
            }
        }

        /// <summary>
        /// 赤黒木のバランスを取る
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private Node<T> BalanceLeft(Node<T> node)
        {
            // Runs only when the left subtree came back one black level short. A null right link
            // matches no case, so the node and the flag are left as they are.
            if (!this.change)
            {
                return node;
            }

            // Black sibling with a red inner child: that child rises with node's old color over
            // two black children, which restores the count, so change stops.
            if (this.IsBlack(node.right) && this.IsRed(node.right.left))
            {
                ColorFlag color = node.color;
                node = this.RotateRightLeft(node);
                node.color = color;
                node.left.color = ColorFlag.Black;
                this.change = false;
            }
            else if (this.IsBlack(node.right) && this.IsRed(node.right.right))
            {
                // Black sibling with a red outer child: the sibling rises with node's old color,
                // and both its children are painted black.
                ColorFlag color = node.color;
                node = this.RotateLeft(node);
                node.color = color;
                node.left.color = ColorFlag.Black;
                node.right.color = ColorFlag.Black;
                this.change = false;
            }
            else if (this.IsBlack(node.right))
            {
                // Black sibling with no red child: painting the sibling red and node black evens
                // the sides. If node was red the lost black is made up here; otherwise the whole
                // subtree is one short and change stays true.
                ColorFlag color = node.color;
                node.color = ColorFlag.Black;
                node.right.color = ColorFlag.Red;
                this.change = color == ColorFlag.Black;
            }
            else if (this.IsRed(node.right))
            {
                // Red sibling: it rises as the black top and node becomes a red left child with a
                // black sibling. BalanceLeft is rerun on node with change still true, and change
                // is cleared afterwards.
                node = this.RotateLeft(node);
                node.color = ColorFlag.Black;
                node.left.color = ColorFlag.Red;
                node.left = this.BalanceLeft(node.left);
                this.change = false;
            }

            return node;
        }

        /// <summary>
        /// Mirror of BalanceLeft for a right side that came back one black level short. It checks
        /// the left sibling, whose inner child is left.right and whose outer child is left.left.
        /// </summary>
        private Node<T> BalanceRight(Node<T> node)
        {
            if (!this.change)
            {
                return node;
            }

            if (this.IsBlack(node.left) && this.IsRed(node.left.right))
            {
                ColorFlag color = node.color;
                node = this.RotateLeftRight(node);
                node.color = color;
                node.right.color = ColorFlag.Black;
                this.change = false;
            }
            else if (this.IsBlack(node.left) && this.IsRed(node.left.left))
            {
                ColorFlag color = node.color;
                node = this.RotateRight(node);
                node.color = color;
                node.left.color = ColorFlag.Black;
                node.right.color = ColorFlag.Black;
                this.change = false;
            }
            else if (this.IsBlack(node.left))
            {
                ColorFlag color = node.color;
                node.color = ColorFlag.Black;
                node.left.color = ColorFlag.Red;
                this.change = color == ColorFlag.Black;
            }
            else if (this.IsRed(node.left))
            {
                node = this.RotateRight(node);
                node.color = ColorFlag.Black;
                node.right.color = ColorFlag.Red;
                node.right = this.BalanceRight(node.right);
                this.change = false;
            }

            return node;
        }

        /// <summary>
        /// 引数で指定された値をもつnodeをtreeから探し出す
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal Node<T> Search(T value)
        {
            // Descends with the same CompareTo order as Insert and returns the matching node
            // itself, or null if the value is absent or the tree is empty.
            Node<T> node = this.root;

            while (node != null)
            {
                int c = value.CompareTo(node.value);
                if (c == 0)
                {
                    return node;
                }
                else if (c < 0)
                {
                    node = node.left;
                }
                else
                {
                    node = node.right;
                }
            }

            return null;
        }

        /// <summary>
        /// 赤黒木に登録された値を、小さい順に取り出す
        /// </summary>
        internal List<Node<T>> Nodes
        {
            get
            {
                // Builds a new list on every read, so each access walks all nodes.
                List<Node<T>> nodes = new List<Node<T>>();
                this.InternalNodes(this.root, nodes);
                return nodes;
            }
        }

        /// <summary>
        /// In-order walk (left subtree, node, right subtree) gives ascending order; the recursion
        /// depth equals the tree height.
        /// </summary>
        private void InternalNodes(Node<T> node, List<Node<T>> list)
        {
            if (node == null)
            {
                return;
            }

            this.InternalNodes(node.left, list);

            list.Add(node);

            this.InternalNodes(node.right, list);
        }

        internal int Count
        {
            // No size field is kept; each read builds the whole node list, costing time and memory
            // in proportion to the node count.
            get { return this.Nodes.Count; }
        }

        internal Node<T> Root
        {
            get { return this.root; }
        }
    }
}
