/*
 * A user control for building an ordered list from two list boxes: lstAvailable is sorted and
 * allows several selected items, while lstSelected keeps insertion order. The add and remove
 * buttons and double-clicks move the selected items across through AddRemoveItem, and the all
 * buttons move every item through AddRemoveAll. The up and down buttons reorder the selected item
 * in lstSelected. Any exception in these helpers is shown in a message box and not passed on.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CALSARIX.Draw.StructureResolver
{
	/// <summary>
	/// Summary description for ListBuilder.
	/// </summary>
	public class ListBuilder : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Label lblAvailable;
		private System.Windows.Forms.Label lblSelected;
        private Button btnAddAll;
        private Button btnRemoveAll;
        /// <summary>
        /// Public so that callers can fill the choices and read back the chosen, ordered items.
        /// </summary>
        public System.Windows.Forms.ListBox lstAvailable;
        public System.Windows.Forms.ListBox lstSelected;

		public ListBuilder()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();			
		}

        /// <summary>
        /// Items keep their order in the target, except that lstAvailable re-sorts them because it
        /// is sorted; the source is cleared only after every item has been copied.
        /// </summary>
        private void AddRemoveAll(ListBox aSource, ListBox aTarget)
        {
            try
            {
                for (int i = 0; i < aSource.Items.Count; ++i)
                {
                    aTarget.Items.Add(aSource.Items[i]);
                }
                aSource.Items.Clear();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void AddRemoveItem(ListBox aSource, ListBox aTarget)
		{
			ListBox lstTemp=null;
			try
			{
				lstTemp = new ListBox();
				// The selection is first copied to a temporary list, because removing items from
				// aSource changes SelectedItems while it is being walked.
				for (int i=0;i<aSource.SelectedItems.Count;i++)
				{
					lstTemp.Items.Add(aSource.SelectedItems[i]);
				}
				for (int i=0;i<lstTemp.Items.Count;i++)
				{
					aSource.Items.Remove(lstTemp.Items[i]);
					aTarget.Items.Add(lstTemp.Items[i]);
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
			finally
			{
				lstTemp = null;
			}
		}
		
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			AddRemoveItem(lstAvailable,lstSelected);			
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			AddRemoveItem(lstSelected,lstAvailable);

		}

		private void btnUp_Click(object sender, System.EventArgs e)
		{
			MoveUp(lstSelected);
		}
		/// <summary>
		/// Moves the selected item one place down. For [a,b,c,d] with b selected, the first pass
		/// finds b at j=1, removes it and inserts it at 2, which gives [a,c,b,d], and b stays
		/// selected.
		/// </summary>
		private void MoveDown(ListBox lstBox)
		{
			try
			{
                int i, listSize, j, index;
                int selected_index = -1;
				listSize = lstBox.Items.Count;
				i=(listSize-1);
				index =1;
				for(;i>=0;i--)
				{
					if (lstBox.SelectedIndex >=0)
					{						
						string strTemp = (string) lstBox.Items[lstBox.SelectedIndex];
						selected_index = lstBox.SelectedIndex;
						if (-1!=selected_index)
						{
							// The search stops one short of the end, so a selected last item is
							// never moved and stays selected.
							for(j=0;j<(listSize-1);j++)
							{
								if(strTemp == (string) lstBox.Items[j])
								{
									lstBox.Items.RemoveAt(j);
									index = j + index < 0 ? 0 : j + index;
									lstBox.Items.Insert(index, strTemp);
									break;
								}
							}
						}
					}
				}

				//SET INDEX for UP and Down	
				if(selected_index == lstBox.Items.Count-1)
				{
					lstBox.SelectedIndex = selected_index;
				}
				else
				{
					// With nothing selected, selected_index stays -1 and the first item becomes
					// selected.
					lstBox.SelectedIndex = selected_index + 1;
				}
				
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// Moves the selected item one place up. For [a,b,c,d] with c selected, c is removed at j=2
		/// and inserted at 1, which gives [a,c,b,d], and the selection follows it to index 1.
		/// </summary>
		private void MoveUp(ListBox lstBox)
		{
            int i, listSize, j, index;
            int selected_index = -1;
			try
			{				
				listSize = lstBox.Items.Count;
				i=0;
				index=-1;
				for(;i<listSize;i++)
				{	
					// The top item (index 0) is never moved; when it is selected, or nothing is,
					// the loop records index 0 and stops, so the first item ends up selected.
					if (lstBox.SelectedIndex > 0)
					{						
						string strTemp = (string)lstSelected.Items[lstBox.SelectedIndex];
						selected_index = lstBox.SelectedIndex;
						if(-1!=selected_index)
						{
							for(j=0;j<listSize;j++)
							{
								if(strTemp == (string) lstBox.Items[j])
								{
									lstBox.Items.RemoveAt(j);
									index = j + index < 0? 0: j + index;
									lstBox.Items.Insert(index, strTemp);
									break;
								}
							}
						}
					}
					else if(-1 == selected_index)
					{
						selected_index = i;
						break;
					}
				}
				//SET INDEX for UP and Down			
				if(selected_index == 0)
				{
					lstBox.SelectedIndex = selected_index;
				}
				else
				{
					lstBox.SelectedIndex = selected_index-1;
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.Message);
			}
		}
		private void btnDown_Click(object sender, System.EventArgs e)
		{
			MoveDown(lstSelected);
		}

		private void lstAvailable_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			AddRemoveItem(lstAvailable,lstSelected);
		}

        private void lstSelected_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            AddRemoveItem(lstSelected,lstAvailable);
        }

        private void btnRemoveAll_Click(object sender, EventArgs e)
        {
            AddRemoveAll(lstSelected, lstAvailable);
        }

        private void btnAddAll_Click(object sender, EventArgs e)
        {
            AddRemoveAll(lstAvailable, lstSelected);
        }

        #region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released, and only when disposing is true, as the
			// designer pattern requires.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lstAvailable = new System.Windows.Forms.ListBox();
            this.lstSelected = new System.Windows.Forms.ListBox();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.lblAvailable = new System.Windows.Forms.Label();
            this.lblSelected = new System.Windows.Forms.Label();
            this.btnAddAll = new System.Windows.Forms.Button();
            this.btnRemoveAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstAvailable
            // 
            this.lstAvailable.FormattingEnabled = true;
            this.lstAvailable.ItemHeight = 16;
            this.lstAvailable.Location = new System.Drawing.Point(4, 27);
            this.lstAvailable.Margin = new System.Windows.Forms.Padding(4);
            this.lstAvailable.MultiColumn = true;
            this.lstAvailable.Name = "lstAvailable";
            this.lstAvailable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lstAvailable.Size = new System.Drawing.Size(255, 196);
            this.lstAvailable.Sorted = true;
            this.lstAvailable.TabIndex = 1;
            this.lstAvailable.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstAvailable_MouseDoubleClick);
            // 
            // lstSelected
            // 
            this.lstSelected.FormattingEnabled = true;
            this.lstSelected.ItemHeight = 16;
            this.lstSelected.Location = new System.Drawing.Point(391, 27);
            this.lstSelected.Margin = new System.Windows.Forms.Padding(4);
            this.lstSelected.Name = "lstSelected";
            this.lstSelected.Size = new System.Drawing.Size(255, 196);
            this.lstSelected.TabIndex = 2;
            this.lstSelected.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstSelected_MouseDoubleClick);
            // 
            // btnAdd
            // 
            this.btnAdd.Location = new System.Drawing.Point(267, 58);
            this.btnAdd.Margin = new System.Windows.Forms.Padding(4);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(116, 28);
            this.btnAdd.TabIndex = 3;
            this.btnAdd.Text = "Add ->";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.Location = new System.Drawing.Point(267, 94);
            this.btnRemove.Margin = new System.Windows.Forms.Padding(4);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(116, 28);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Text = "<- Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnUp
            // 
            this.btnUp.Location = new System.Drawing.Point(654, 159);
            this.btnUp.Margin = new System.Windows.Forms.Padding(4);
            this.btnUp.Name = "btnUp";
            this.btnUp.Size = new System.Drawing.Size(100, 28);
            this.btnUp.TabIndex = 7;
            this.btnUp.Text = "Move up";
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // btnDown
            // 
            this.btnDown.Location = new System.Drawing.Point(654, 195);
            this.btnDown.Margin = new System.Windows.Forms.Padding(4);
            this.btnDown.Name = "btnDown";
            this.btnDown.Size = new System.Drawing.Size(100, 28);
            this.btnDown.TabIndex = 8;
            this.btnDown.Text = "Move down";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // lblAvailable
            // 
            this.lblAvailable.AutoSize = true;
            this.lblAvailable.Location = new System.Drawing.Point(0, 7);
            this.lblAvailable.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblAvailable.Name = "lblAvailable";
            this.lblAvailable.Size = new System.Drawing.Size(127, 17);
            this.lblAvailable.TabIndex = 9;
            this.lblAvailable.Text = "Available Services:";
            // 
            // lblSelected
            // 
            this.lblSelected.AutoSize = true;
            this.lblSelected.Location = new System.Drawing.Point(391, 7);
            this.lblSelected.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSelected.Name = "lblSelected";
            this.lblSelected.Size = new System.Drawing.Size(125, 17);
            this.lblSelected.TabIndex = 10;
            this.lblSelected.Text = "Selected Services:";
            // 
            // btnAddAll
            // 
            this.btnAddAll.Location = new System.Drawing.Point(267, 129);
            this.btnAddAll.Margin = new System.Windows.Forms.Padding(4);
            this.btnAddAll.Name = "btnAddAll";
            this.btnAddAll.Size = new System.Drawing.Size(116, 28);
            this.btnAddAll.TabIndex = 11;
            this.btnAddAll.Text = "Add All ->";
            this.btnAddAll.UseVisualStyleBackColor = true;
            this.btnAddAll.Click += new System.EventHandler(this.btnAddAll_Click);
            // 
            // btnRemoveAll
            // 
            this.btnRemoveAll.Location = new System.Drawing.Point(267, 165);
            this.btnRemoveAll.Margin = new System.Windows.Forms.Padding(4);
            this.btnRemoveAll.Name = "btnRemoveAll";
            this.btnRemoveAll.Size = new System.Drawing.Size(116, 28);
            this.btnRemoveAll.TabIndex = 12;
            this.btnRemoveAll.Text = "<- Remove All";
            this.btnRemoveAll.UseVisualStyleBackColor = true;
            this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
            // 
            // ListBuilder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemoveAll);
            this.Controls.Add(this.btnAddAll);
            this.Controls.Add(this.lblSelected);
            this.Controls.Add(this.lblAvailable);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.lstSelected);
            this.Controls.Add(this.lstAvailable);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "ListBuilder";
            this.Size = new System.Drawing.Size(758, 227);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
