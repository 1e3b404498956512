/*
 * Draws the game's immediate-mode Unity GUI: windows built from trees of items, the heads-up
 * panels (general stats, resources, challenge objective, message log, ticker, toast), tooltips,
 * horizontal and vertical indicator bars, and a set of button helpers that play a click sound when
 * pressed. Window drawing starts at renderWindow, which paints the frame and optional title bar
 * and then walks the item tree through renderWindowItemChildren and renderWindowItem, advancing y
 * by each child's height. Style lookups go through the GuiStyles singleton, while menu, info panel
 * and chart drawing are handed to helper renderers. State kept between calls includes one reusable
 * GUIContent handed out by getContent, a tooltip delay timer, and a stopwatch and period for
 * repeating press-and-hold label callbacks. Every method issues GUI calls, so they are meant to
 * run inside Unity's OnGUI event passes.
 */
using UnityEngine;
using System.Diagnostics;

namespace Planetbase
{
    /// <summary>
    /// Holds per-frame rendering helpers plus a little cross-frame state (tooltip timer,
    /// hold-to-repeat timing, lazily built sub-renderers), so one instance should be kept and
    /// reused rather than created each frame.
    /// </summary>
    public class GuiRenderer
    {
        /// <summary>
        /// The style getters in this block only forward their arguments to the GuiStyles singleton.
        /// Several callers in this class wrap the result in new GUIStyle(...) before changing
        /// alignment, colour or font size, so those edits land on the copy only.
        /// </summary>
        public GUIStyle getLabelStyle( FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal, TextAnchor alignment = TextAnchor.UpperLeft, FontType fontType = FontType.Normal )
        {
            return GuiStyles.getInstance().getLabelStyle( size, fontStyle, alignment, fontType );
        }
        
        public GUIStyle getBoxStyle( FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal, FontType fontType = FontType.Normal )
        {
            return GuiStyles.getInstance().getBoxStyle( size, fontStyle, fontType );
        }

        public GUIStyle getTooltipStyle()
        {
            return GuiStyles.getInstance().getTooltipStyle();
        }

        public GUIStyle getToggleStyle( FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal )
        {
            return GuiStyles.getInstance().getToggleStyle( size, fontStyle );
        }

        public GUIStyle getTextFieldStyle( FontSize size = FontSize.Normal, FontStyle fontStyle = FontStyle.Normal )
        {
            return GuiStyles.getInstance().getTextFieldStyle( size, fontStyle );
        }
        
        /// <summary>
        /// The menu renderer is built on first use and then reused for every later call; passing
        /// this lets it draw with the button and style helpers defined here.
        /// </summary>
        public void renderMenu( GuiMenu guiMenu )
        {
            if ( mMenuRenderer == null )
            {
                mMenuRenderer = new GuiMenuRenderer();
            }
            
            mMenuRenderer.render( this, guiMenu );
        }
        
        /// <summary>
        /// Draws the window background box, then a title bar with icon, cancel button and optional
        /// help button when the root item is a label, and finally lays out the root item's children
        /// below it. The root item itself is never passed to renderWindowItem, so only its text and
        /// icon appear in the title bar.
        /// </summary>
        public void renderWindow( GuiWindow window, GuiDefinitions.Callback onHelpCallback = null )
        {
            GuiWindowItem rootItem = window.getRootItem();
            int margin = GuiStyles.getIconMargin();
            int iconSizeMedium = GuiStyles.getIconSizeMedium();
            int iconSizeSmall = GuiStyles.getIconSizeSmall();
            // One extra margin is added to the height so the background box leaves some padding
            // below the last child.
            float windowHeight = window.getHeight() + margin;
            float windowWidth = window.getWidth();
            float windowX = window.getX();
            float windowY = window.getY();
            
            // Render the provided window.
            GUI.Box( new Rect( windowX, windowY, windowWidth, windowHeight ), string.Empty, getBoxStyle( FontSize.Large, FontStyle.Bold, FontType.Normal ) );
            // Only a label root gets a title bar and the cancel/help buttons; any other root type
            // gets the bare background box, and its children still start below the root's height.
            if ( rootItem is GuiLabelItem )
            {
                // The title bar is the root's height plus half a margin, and the two icon margins
                // centre the medium and small icons vertically in it. Example: root height 40 and
                // margin 10 give a bar of 45; a 32-pixel medium icon then gets (45 - 32) / 2 = 6.5
                // pixels above and below.
                float rootItemHeight = rootItem.getHeight() + GuiStyles.getIconMargin() * 0.5f;
                float iconMarginMedium = ( rootItemHeight - iconSizeMedium ) * 0.5f;
                float iconMarginSmall = ( rootItemHeight - iconSizeSmall ) * 0.5f;
                
                // The box style is copied before its alignment is changed, so the MiddleCenter
                // setting affects only this title bar box.
                GUIStyle rootItemStyle = new GUIStyle( getBoxStyle( FontSize.Large, FontStyle.Bold, FontType.Normal ) );
                rootItemStyle.alignment = TextAnchor.MiddleCenter;
                Rect rootItemRect = new Rect( windowX, windowY, windowWidth, rootItemHeight );
                GUI.Box( rootItemRect, string.Empty, rootItemStyle );
                GUI.Label( rootItemRect, ( rootItem as GuiLabelItem ).getText(), getLabelStyle( FontSize.VeryLarge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title ) );
                
                // The title icon sits at the bar's left edge, inset by iconMarginMedium both
                // horizontally and vertically so it lines up with the vertical centring.
                if ( (rootItem as GuiLabelItem).getIcon() != null )
                {
                    GUI.DrawTexture( new Rect( windowX + iconMarginMedium, windowY + iconMarginMedium, iconSizeMedium, iconSizeMedium ), (rootItem as GuiLabelItem).getIcon() );
                }
                
                // The cancel button is placed flush against the bar's right edge, inset by
                // iconMarginSmall, and plays the menu-switch sound instead of the default click.
                SoundDefinition soundClickCancel = SoundListMenu.getInstance().ButtonClickMenuSwitch;
                {
                    if ( renderButton( new Rect( windowX + windowWidth - iconSizeSmall - iconMarginSmall, windowY + iconMarginSmall, iconSizeSmall, iconSizeSmall ), getContent( ResourceList.StaticIcons.Cancel ), soundClickCancel ) )
                    {
                        window.onCancel();
                    }
                    
                    // The help button goes immediately left of the cancel button: one more small
                    // icon width plus a second iconMarginSmall gap further in.
                    if ( window.getHelpId() != null )
                    {
                        SoundDefinition soundClickInfo = SoundList.getInstance().ButtonClickInfo;
                        if ( renderButton( new Rect( windowX + windowWidth - iconSizeSmall - iconMarginSmall * 2 - iconSizeSmall, windowY + iconMarginSmall, iconSizeSmall, iconSizeSmall ), getContent( ResourceList.StaticIcons.Help ), soundClickInfo ) )
                        {
                            // The window is cancelled before the help callback runs, so pressing
                            // help closes this window and then opens help for its id.
                            window.onCancel();
                            // The delegate is invoked directly, so any window that reports a help
                            // id needs a non-null onHelpCallback here.
                            onHelpCallback( window.getHelpId() );
                        }
                    }
                }
            }
            
            // Children start one margin in from the window's left edge and one margin plus the
            // root's height below its top; renderWindowItemChildren then adds a further margin to
            // x for each child.
            windowX += margin;
            windowY += margin + rootItem.getHeight();
            
            renderWindowItemChildren( window, rootItem, windowX, windowY );
        }

        /// <summary>
        /// Lays out an item's children in a vertical stack: each child is drawn one margin to the
        /// right of x, and y grows by that child's calculateTotalHeight so the next sibling starts
        /// below it and all of its descendants. Example: children with total heights 30 and 50
        /// starting at y 100 are drawn at y 100 and 130.
        /// </summary>
        private void renderWindowItemChildren( GuiWindow window, GuiWindowItem item, float x, float y )
        {
            int margin = GuiStyles.getIconMargin();
            int childCount = item.getChildren().Count;
            for ( int iChild = 0; iChild < childCount; ++iChild )
            {
                GuiWindowItem child = item.getChildren()[ iChild ];
                renderWindowItem( window, child, x + margin, y );
                // Using the total height rather than getHeight is what stops a child with nested
                // children from being overdrawn by its next sibling.
                y += child.calculateTotalHeight();
            }
        }
        
        /// <summary>
        /// Draws one item by testing it against each item type in turn with as-casts. The blocks
        /// are independent rather than else-if, so an item matching more than one tested type is
        /// drawn by every matching block. After that, every item except rows and grids has its
        /// children drawn below its own height.
        /// </summary>
        private void renderWindowItem( GuiWindow window, GuiWindowItem item, float x, float y )
        {
            int margin = GuiStyles.getIconMargin();
            
            {
                GuiLabelItem labelItem = item as GuiLabelItem;
                if ( labelItem != null )
                {
                    renderLabelItem( window, labelItem, x, y );
                }
            }

            {
                GuiAmountSelector amountSelector = item as GuiAmountSelector;
                // A hidden amount selector skips only its own drawing; the shared child recursion
                // at the end of this method still runs for it.
                if ( amountSelector != null && amountSelector.isVisible() )
                {
                    renderAmountSelector( window, amountSelector, x, y );
                }
            }
            
            {
                GuiIndicatorItem indicatorItem = item as GuiIndicatorItem;
                if ( indicatorItem != null )
                {
                    renderIndicatorItem( window, indicatorItem, x, y );
                }
            }
            
            {
                GuiHelpLinkItem helpLinkItem = item as GuiHelpLinkItem;
                if ( helpLinkItem != null )
                {
                    renderHelpLink( window, helpLinkItem, x, y );
                }
            }
            
            {
                GuiResourceAmountsItem resourceAmountsItem = item as GuiResourceAmountsItem;
                if ( resourceAmountsItem != null )
                {
                    reenderResourceAmountsItem( window, resourceAmountsItem, x, y );
                }
            }
            
            {
                GuiConfirmItem confirmItem = item as GuiConfirmItem;
                if ( confirmItem != null )
                {
                    renderConfirmItem( window, confirmItem, x, y );
                }
            }
            
            {
                GuiButtonItem buttonItem = item as GuiButtonItem;
                if ( buttonItem != null )
                {
                    renderButtonItem( window, buttonItem, x, y );
                }
            }
            
            {
                GuiScrollTextItem scrollTextItem = item as GuiScrollTextItem;
                if ( scrollTextItem != null )
                {
                    renderScrollTextItem( window, scrollTextItem, x, y );
                }
            }
            
            {
                GuiSectionItem sectionItem = item as GuiSectionItem;
                if ( sectionItem != null )
                {
                    renderSectionItem( window, sectionItem, x, y );
                }
            }
            
            {
                GuiChartItem chartItem = item as GuiChartItem;
                if ( chartItem != null )
                {
                    // Chart drawing goes to the chart renderer created when this object is
                    // constructed, which is why destroy has to release it.
                    mChartItemRenderer.render( this, window, chartItem, x, y );
                }
            }
            
            {
                GuiRowItem rowItem = item as GuiRowItem;
                if ( rowItem != null )
                {
                    // childX is the row's offset from the window's left edge. The rest of the
                    // width, minus a right margin, is split evenly across the larger of the child
                    // count and the declared column count. Example: window width 500, margin 10,
                    // childX 20, 3 children and 4 columns give (500 - 10 - 20) / 4 = 117.5 per
                    // slot, so the fourth slot stays empty.
                    float childX = x - window.getX();
                    float childWidth = ( window.getWidth() - margin - childX ) / Mathf.Max( rowItem.getChildren().Count, rowItem.getColumns() );
                    foreach ( GuiWindowItem child in rowItem.getChildren() )
                    {
                        // Row children all share the row's y and get no extra margin from
                        // renderWindowItemChildren, since rows skip the generic child recursion at
                        // the end of this method.
                        renderWindowItem( window, child, x, y );
                        x += childWidth;
                    }
                }
            }
            
            {
                GuiGridItem gridItem = item as GuiGridItem;
                if ( gridItem != null )
                {
                    // Grid cells split the width left of the grid's offset evenly over getColumns
                    // columns. The column count has to be at least 1, because the integer modulo
                    // below throws DivideByZeroException on zero.
                    float itemX = x - window.getX();
                    int columnCount = gridItem.getColumns();
                    float itemWidth = ( window.getWidth() - margin - itemX ) / columnCount;
                    int iItem = 0;
                    x = window.getX() + itemX;
                    foreach ( GuiWindowItem child in gridItem.getChildren() )
                    {
                        renderWindowItem( window, child, x, y );
                        x += itemWidth;
                        
                        // After the last cell of each row (index 2, 5, 8... with 3 columns), x
                        // goes back to the grid's left offset and y advances to start the next
                        // row.
                        if ( iItem % columnCount == columnCount - 1 )
                        {
                            x = window.getX() + itemX;
                            // Rows advance by the getHeight of the cell that closed the row, not
                            // by any total height, so grid cells are expected to have a uniform
                            // height and no nested children.
                            y += child.getHeight();
                        }
                        
                        iItem++;
                    }
                }
            }
            
            // Rows and grids have already drawn their own children side by side, so only other
            // item types fall through to the vertical child stack, which starts just below the
            // item's own height.
            if ( item as GuiRowItem == null && item as GuiGridItem == null )
            {
                renderWindowItemChildren( window, item, x, y + item.getHeight() );
            }
        }
        
        /// <summary>
        /// Indicator items are inset symmetrically, their bar spanning the window width minus twice
        /// the item's left offset, but never narrower than six times the item's height. Example:
        /// window width 400, offset 20 and height 30 give max(360, 180) = 360. Items shorter than a
        /// medium icon switch from the large title font to the normal font.
        /// </summary>
        private void renderIndicatorItem( GuiWindow window, GuiIndicatorItem item, float x, float y )
        {
            float windowX = x - window.getX();
            if ( item.getIndicator() != null )
            {
                float width = Mathf.Max( window.getWidth() - windowX * 2, item.getHeight() * 6 );
                FontType fontType = FontType.Title;
                FontSize fontSize = FontSize.Large;
                if ( item.getHeight() < GuiStyles.getIconSizeMedium() )
                {
                    fontType = FontType.Normal;
                    fontSize = FontSize.Normal;
                }
                renderIndicator( new Rect( x, y, width, item.getHeight() ),
                                 item.getIndicator(),
                                 getLabelStyle( fontSize, FontStyle.Bold, TextAnchor.UpperLeft, fontType ) );
            }
        }
        
        /// <summary>
        /// Draws a label in one of three modes: checkbox, clickable icon with hold-to-repeat, or
        /// plain icon and text. A disabled label turns GUI.enabled off for its own controls, and it
        /// is set back to true afterwards rather than to whatever value it had before.
        /// </summary>
        private void renderLabelItem( GuiWindow window, GuiLabelItem label, float x, float y )
        {
            int margin = GuiStyles.getIconMargin();
            float height = label.getHeight();
            // The icon is a square whose side equals the label height, and text in the first two
            // modes starts 1.2 icon widths to the right of it.
            float iconSize = height;
            // The bold label style is copied before its alignment and text colour are changed, so
            // those edits apply to this label only.
            GUIStyle style = new GUIStyle( getLabelStyle( label.getFontSize(), FontStyle.Bold, TextAnchor.UpperLeft, FontType.Normal ) );
            style.alignment = TextAnchor.MiddleLeft;
            style.normal.textColor = label.getColor();
            if ( !label.isEnabled() )
            {
                GUI.enabled = false;
            }
            
            if ( label.isCheckbox() )
            {
                if ( renderButton( new Rect( x, y, iconSize, iconSize ), getContent( null, label.getIcon(), label.getTooltip() ), SoundList.getInstance().ButtonClickToggle ) )
                {
                    // The ticked flag is flipped before the callback runs, so the callback already
                    // sees the new state.
                    label.setTicked( !label.isTicked() );
                    if ( label.hasCallback() )
                    {
                        label.invokeCallback();
                    }
                }
                
                if ( label.isTicked() )
                {
                    // When ticked, the highlight texture is laid as a label over the same square
                    // as the toggle button, marking it as selected.
                    GUI.Label( new Rect( x, y, iconSize, iconSize ), getContent( ResourceList.getInstance().Ui.ButtonHighlight ), style );
                }
                
                if ( label.getText() != null )
                {
                    // getContent hands back the same shared object each time, so the size is
                    // measured immediately, before the next getContent call overwrites its text
                    // for drawing.
                    Vector2 size = style.CalcSize( getContent( label.getText() ) );
                    GUI.Label( new Rect( x + iconSize * 1.2f, y, size.x, iconSize ), getContent( label.getText(), null, label.getTooltip() ), style );
                }
            }
            else if ( label.hasCallback() )
            {
                // labelWidth is the icon height plus the measured text width, although the text
                // rect itself starts 1.2 icon widths to the right.
                float labelWidth = height + style.CalcSize( getContent( label.getText() ) ).x;
                Rect labelRect = new Rect( x, y, iconSize, iconSize );
                
                // Press-and-hold: a mouse press on an enabled label's icon starts a fresh
                // stopwatch, resets the repeat period to 250 ms and records the label's
                // multi-click id. While the button stays down over a label with that same id,
                // tryInvocation fires extra callbacks, so a hold that began on another label
                // cannot trigger this one.
                if ( Util.isMouseOnRect( labelRect ) && label.isEnabled() )
                {
                    if ( Input.GetMouseButtonDown( 0 ) )
                    {
                        mLastInvocationTime = new Stopwatch();
                        mLastInvocationTime.Start();
                        mInvocationPeriodMillis = 250;
                        mMultClikId = label.getMultiClickId();
                    }
                    
                    if ( Input.GetMouseButton( 0 ) && mMultClikId == label.getMultiClickId() )
                    {
                        tryInvocation( label );
                    }
                }
                
                // A mouse release anywhere clears the hold state, and every callback label checks
                // this on each pass, so repeating stops as soon as the button comes up.
                if ( Input.GetMouseButtonUp( 0 ) )
                {
                    mLastInvocationTime = null;
                    mMultClikId = null;
                }
                
                GUI.Label( new Rect( x + iconSize * 1.2f, y, labelWidth, iconSize ), getContent( label.getText(), null, label.getTooltip() ), style );
                
                // The ordinary click path: GUI.Button reports a completed click, which invokes the
                // callback once. A short click therefore fires once through here, and the
                // stopwatch path adds calls only after the hold outlasts the current period.
                if ( renderButton( labelRect, getContent( null, label.getIcon(), label.getTooltip() ), label.getSoundDefinition() ) )
                {
                    label.invokeCallback();
                }
            }
            else
            {
                Vector2 textSize = style.CalcSize( getContent( label.getText() ) );
                GUIContent content = getContent( label.getText(), label.getIcon(), label.getTooltip() );
                // The width is clamped twice: first to the window's inner width, then to the space
                // from x to one margin short of the right edge. Example: text 300 wide, height 30,
                // window width 400, x offset 150 and margin 10 give min(330, 380) = 330, then
                // min(330, 400 - 150 - 10) = 240.
                float width = Mathf.Min( textSize.x + height, window.getWidth() - margin * 2 );
                width = Mathf.Min( width, window.getWidth() - ( x - window.getX() ) - margin );
                // The icon frame texture is drawn under the image only when the content has an
                // image and the NoIcon flag is not set; the label then draws the image and text on
                // top of it.
                if ( content.image != null && !label.hasFlag( GuiLabelItem.EFlags.NoIcon ) )
                {
                    GUI.DrawTexture( new Rect( x, y, iconSize, iconSize ), ResourceList.getInstance().Ui.Icon );
                }
                GUI.Label( new Rect( x, y, width, iconSize ), content, style );
            }
            
            if ( !label.isEnabled() )
            {
                GUI.enabled = true;
            }
        }
        
        /// <summary>
        /// Fires the repeating callback once the stopwatch passes the current period, then restarts
        /// it and cuts the period by about 10% using integer maths, stopping once it is no longer
        /// above 20 ms. Starting from 250 ms the period steps 250, 225, 202, 181 ... 24, 21, 18 and
        /// then stays at 18.
        /// </summary>
        private void tryInvocation( GuiLabelItem label )
        {
            if ( mLastInvocationTime != null && mLastInvocationTime.ElapsedMilliseconds > mInvocationPeriodMillis )
            {
                mLastInvocationTime.Reset();
                mLastInvocationTime.Start();
                
                // The invocation count grows as the period shrinks, using integer division: at 250
                // ms it is 1 + 0 = 1, at 48 ms it is 1 + 1 = 2, and at the final 18 ms it is 1 + 2
                // = 3 calls per firing.
                int invocationCount = 1 + 50 / mInvocationPeriodMillis;
                for ( int iInvocation = 0; iInvocation < invocationCount; iInvocation++ )
                {
                    label.invokeCallback();
                }

                // Once the period is 20 ms or less it stops shrinking, which caps the repeat rate.
                if ( mInvocationPeriodMillis > 20 )
                {
                    mInvocationPeriodMillis = 9 * mInvocationPeriodMillis / 10;
                }
            }
        }
        
        /// <summary>
        /// Lays out a minus button, the value label and a plus button on one line. GUI.enabled
        /// follows the selector's enabled state for all three and is then set back to true. Example
        /// with a 40-pixel height: minus at x, label at x + 50, plus at x + 100, or x + 120 when
        /// the ShowMax flag reserves an extra half icon for wider text.
        /// </summary>
        private void renderAmountSelector( GuiWindow window, GuiAmountSelector selector, float x, float y )
        {
            GUI.enabled = selector.isEnabled();
            
            float iconSize = selector.getHeight();
            float iconMargin = iconSize * 0.25f;
            
            // Both buttons pass no sound, so renderButton plays the default menu click.
            if ( renderButton( new Rect( x, y, iconSize, iconSize ), new GUIContent( "-" ) ) )
            {
                selector.onMinus();
            }
            x += iconSize + iconMargin;
            
            // The label rect is 1.75 icons wide but x advances by only one icon plus a
            // quarter-icon gap, so long text runs into the space before the plus button.
            GUI.Label( new Rect( x, y, iconSize * 1.75f, iconSize ), new GUIContent( selector.getText(), selector.getTooltip() ), getLabelStyle( FontSize.Normal, FontStyle.Bold, TextAnchor.MiddleLeft ) );
            x += iconSize + iconMargin;
            
            if ( selector.hasFlag( GuiAmountSelector.EFlag.ShowMax ) )
            {
                x += iconSize * 0.5f;
            }
            
            if ( renderButton( new Rect( x, y, iconSize, iconSize ), new GUIContent( "+" ) ) )
            {
                selector.onPlus();
            }
            
            GUI.enabled = true;
        }
        
        /// <summary>
        /// Draws an optional framed icon, then a button a quarter of the window wide to its right;
        /// pressing it runs the help callback and then plays the menu-switch sound.
        /// </summary>
        private void renderHelpLink( GuiWindow window, GuiHelpLinkItem helpLinkItem, float x, float y )
        {
            int margin = GuiStyles.getIconMargin();
            float iconSize = helpLinkItem.getHeight();
            
            if ( helpLinkItem.getIcon() != null )
            {
                Rect rect = new Rect( x, y, iconSize, iconSize );
                GUI.DrawTexture( rect, ResourceList.getInstance().Ui.Icon );
                GUI.DrawTexture( rect, helpLinkItem.getIcon() );
            }
            
            if ( helpLinkItem.getIcon() != null )
            {
                // With an icon the button starts one item height to the right; without one it
                // starts at x itself.
                x += helpLinkItem.getHeight();
            }
            
            float width = window.getWidth() * 0.25f;
            float height = iconSize;
            
            // The button style is copied before padding, alignment and clipping are set, so these
            // changes stay local to this button.
            GUIStyle buttonStyle = new GUIStyle( GuiStyles.getInstance().getButtonStyle( FontSize.Normal, FontStyle.Bold, width / height ) );
            buttonStyle.padding.left = margin;
            buttonStyle.padding.right = margin;
            buttonStyle.alignment = TextAnchor.MiddleLeft;
            buttonStyle.clipping = TextClipping.Clip;

            GUIContent content = new GUIContent( helpLinkItem.getText() );
            // If the text is wider than the button minus twice the style's left margin, the font
            // shrinks once to 90% with integer maths (for example 20 to 18). No second check
            // follows, and clipping cuts off anything still too long.
            if ( buttonStyle.CalcSize( content ).x > width - buttonStyle.margin.left * 2 )
            {
                buttonStyle.fontSize = buttonStyle.fontSize * 9 / 10;
            }
            
            // GUI.Button is called directly here instead of through renderButton, so the sound
            // comes from the explicit play call after the callback.
            if ( GUI.Button( new Rect( x, y, width, height ), content, buttonStyle ) )
            {
                helpLinkItem.invokeHelpCallback();
                AudioPlayer.getInstance().play( SoundListMenu.getInstance().ButtonClickMenuSwitch );
            }
        }
        
        /// <summary>
        /// The button is as wide as the window minus twice the item's left offset, capped at seven
        /// times its height and then rounded down to a whole number of heights. It is centred on
        /// the window regardless of x. Example: window 500, offset 20, height 40 gives 460, capped
        /// at 280, which is exactly 7 heights; height 70 gives 460, then floor(6.57) = 6 heights =
        /// 420.
        /// </summary>
        private void renderButtonItem( GuiWindow window, GuiButtonItem buttonItem, float x, float y )
        {
            GUIContent content = new GUIContent();
            content.text = buttonItem.getText();
            
            float height = buttonItem.getHeight();
            if ( !buttonItem.isEnabled() )
            {
                GUI.enabled = false;
            }

            float width = window.getWidth() - ( x - window.getX() ) * 2;
            width = Mathf.Min( width, height * 7 );
            float columns = Mathf.Floor( width / height );
            width = columns * height;
            
            Rect buttonRect = new Rect( window.getX() + ( window.getWidth() - width ) * 0.5f, y, width, height );
            if ( renderBigButton( buttonRect, buttonItem.getText(), FontSize.Large, buttonItem.getSoundDefinition() ) )
            {
                buttonItem.callback();
            }
            // GUI.enabled is set back to true unconditionally, whether or not the disabled branch
            // above turned it off.
            GUI.enabled = true;
        }

        /// <summary>
        /// Shows rich text in the remaining window width, optionally inside a box inset by one
        /// margin on each side. When the wrapped text is taller than the visible area it goes into
        /// a scroll view; otherwise it is drawn directly as a label.
        /// </summary>
        private void renderScrollTextItem( GuiWindow window, GuiScrollTextItem textItem, float x, float y )
        {
            int margin = GuiStyles.getIconMargin();
            GUIContent content = new GUIContent( textItem.getText() );
            GUIStyle style = getLabelStyle( FontSize.Large, FontStyle.Normal );
            style.richText = true;
            
            // The visible width runs from x to two margins short of the window's right edge.
            Rect visibleRect = new Rect( x, y, window.getWidth() - margin * 2 - ( x - window.getX() ), textItem.getHeight() );
            if ( textItem.isBoxed() )
            {
                GUI.Box( visibleRect, string.Empty, getBoxStyle() );
                visibleRect.x += margin;
                visibleRect.y += margin;
                visibleRect.width -= margin * 2;
                visibleRect.height -= margin * 2;
            }
            Rect contentRect = visibleRect;
            // The content rect is four margins narrower than the visible area, which leaves room
            // for the vertical scroll bar when it appears.
            contentRect.width = visibleRect.width - margin * 4;
            contentRect.height = style.CalcHeight( content, contentRect.width );
            // Heights are compared using the text wrapped at the narrower content width, so text
            // that only just fits may still switch to scrolling.
            bool scrollBarVisible = ( contentRect.height > visibleRect.height );
            if ( scrollBarVisible )
            {
                // The scroll position lives on the item and is written back after every frame, so
                // scrolling persists between frames.
                textItem.setScrollPosition( GUI.BeginScrollView( visibleRect, textItem.getScrollPosition(), contentRect ) );
                GUI.Label( contentRect, content, style );
                GUI.EndScrollView();
            }
            else
            {
                GUI.Label( visibleRect, content, style );
            }
        }
        
        /// <summary>
        /// Draws one titled box spanning the full window width (inset by a margin), whatever the
        /// item's x. Its height is the section's total height minus one margin, which leaves a gap
        /// before the next section. The section's children are drawn afterwards by the generic
        /// recursion, so they appear on top of this box.
        /// </summary>
        private void renderSectionItem( GuiWindow window, GuiSectionItem sectionItem, float x, float y )
        {
            int margin = GuiStyles.getIconMargin();
            GUIStyle style = getBoxStyle( FontSize.Large, FontStyle.Bold, FontType.Title );
            float height = sectionItem.calculateTotalHeight() - GuiStyles.getIconMargin();
            GUI.Box( new Rect( window.getX() + margin, y, window.getWidth() - margin * 2, height ), sectionItem.getText(), style );
        }

        /// <summary>
        /// Forwards to the boxed renderResourceAmounts overload with no upper amounts and no limit.
        /// </summary>
        private void reenderResourceAmountsItem( GuiWindow window, GuiResourceAmountsItem item, float x, float y )
        {
            renderResourceAmounts( item.getResourceAmounts(), x, y );
        }

        /// <summary>
        /// Places Yes centred at 72.5% of the window width and No at 27.5%. Each button is 2.5 item
        /// heights wide and 0.75 of an item height tall. Yes runs the item's callback; No cancels
        /// the window.
        /// </summary>
        private void renderConfirmItem( GuiWindow window, GuiConfirmItem confirmItem, float x, float y )
        {
            float buttonHeight = confirmItem.getHeight();
            float buttonWidth = buttonHeight * 2.5f;
            float buttonOffsetY = buttonHeight * 0.75f;
            float buttonOffsetXLeft = window.getX() + window.getWidth() * 0.275f - buttonWidth * 0.5f;
            float buttonOffsetXRight = window.getX() + window.getWidth() * 0.725f - buttonWidth * 0.5f;
            
            // With NoDefaultSound the explicit NoSound definition is passed, and because it is
            // non-null it replaces the default click; otherwise null lets renderButton fall back
            // to ButtonClick.
            SoundDefinition soundDefinition = ( confirmItem.hasFlag( GuiConfirmItem.EFlags.NoDefaultSound ) ) ? SoundDefinition.NoSound : null;
            
            if ( renderButton( new Rect( buttonOffsetXRight, y, buttonWidth, buttonOffsetY ), StringList.get( "yes" ), soundDefinition ) )
            {
                confirmItem.callback();
            }
            
            if ( renderButton( new Rect( buttonOffsetXLeft, y, buttonWidth, buttonOffsetY ), StringList.get( "no" ) ) )
            {
                window.onCancel();
            }
        }
        
        /// <summary>
        /// Tooltip text wraps once it would be wider than a quarter of the screen.
        /// </summary>
        private float getMaxTooltipWidth()
        {
            return Screen.width * 0.25f;
        }
        
        /// <summary>
        /// Shows the hovered control's tooltip after half a second. GUI.tooltip is filled in by
        /// controls drawn earlier in the same pass, so this belongs after them. While nothing is
        /// hovered the timer drains at half speed, so a tooltip shown after a 2-second hover leaves
        /// 1.5 after a 1-second gap, and the next tooltip appears at once.
        /// </summary>
        public void renderTooltip()
        {
            if ( GUI.tooltip.Length > 0 )
            {
                mTooltipTimer += Time.deltaTime;
                if ( mTooltipTimer > 0.5f )
                {
                    GUIStyle tooltipStyle = getTooltipStyle();
                    string text = GUI.tooltip;
                    
                    // Width and height are measured here only to position the box; the text and
                    // buildable renderers below size their own boxes.
                    float width = Mathf.Min( tooltipStyle.CalcSize( getContent( text ) ).x, getMaxTooltipWidth() );
                    float height = tooltipStyle.CalcHeight( getContent( text ), width );
                    // The box normally sits 25 pixels below the cursor, clamped so it never runs
                    // off the right or bottom edge.
                    float x = Mathf.Min( Event.current.mousePosition.x, Screen.width - width );
                    float y = Mathf.Min( Event.current.mousePosition.y + 25, Screen.height - height );
                    // When the cursor is close enough to the bottom that the box would overlap it,
                    // the box goes above the cursor instead, but never above the top of the
                    // screen.
                    if ( Event.current.mousePosition.y > Screen.height - height - 25 )
                    {
                        y = Mathf.Max( Event.current.mousePosition.y - height, 0 );
                    }

                    // Tooltips starting with the "(Build)" marker carry a buildable type name
                    // after the prefix and get the richer layout with costs.
                    if ( text.StartsWith( "(Build)" ) )
                    {
                        renderBuildableTooltip( x, y, text.Substring( "(Build)".Length ) );
                    }
                    else
                    {
                        renderTextTooltip( x, y, text );
                    }
                }
            }
            else if ( mTooltipTimer > 0 )
            {
                // Decay only happens while the timer is positive, so it never goes far below zero.
                mTooltipTimer -= Time.deltaTime * 0.5f;
            }
        }

        /// <summary>
        /// Draws plain tooltip text in a box as wide as the text, capped at a quarter of the
        /// screen, with the height from wrapping at that width.
        /// </summary>
        private void renderTextTooltip( float x, float y, string text )
        {
            GUIStyle style = getTooltipStyle();
            GUIContent content = getContent( text );
            float width = Mathf.Min( style.CalcSize( content ).x, getMaxTooltipWidth() );
            float height = style.CalcHeight( content, width );
            
            GUI.Box( new Rect( x, y, width, height ), text, style );
        }
        
        /// <summary>
        /// Looks the name up first as a module type and then as a component type, and stacks the
        /// name, the description text, a cost row and an optional dead-end icon in a padded box. If
        /// neither lookup matches, every field stays null and only an empty box with no text is
        /// drawn.
        /// </summary>
        private void renderBuildableTooltip( float x, float y, string buildableName )
        {
            int margin = GuiStyles.getIconMargin();
            GUIStyle style = getLabelStyle( FontSize.Normal, FontStyle.Bold );
            string name = null;
            string tooltip = null;
            ResourceAmounts cost = null;
            ResourceAmounts maxCost = null;
            bool isDeadEnd = false;
            
            ModuleType moduleType = TypeList<ModuleType, ModuleTypeList>.find( buildableName );
            if ( moduleType != null )
            {
                int minSize = moduleType.getMinSize();
                int maxSize = moduleType.getMaxSize();
                name = moduleType.getName();
                // A module's cost is calculated at its minimum size; when the maximum size
                // differs, the cost at that size is also taken so the row shows a range such as
                // 20-60.
                cost = moduleType.calculateCost( minSize );
                if ( minSize != maxSize )
                {
                    maxCost = moduleType.calculateCost( maxSize );
                }
                isDeadEnd = moduleType.hasFlag( ModuleType.EFlags.DeadEnd );
                tooltip = moduleType.getTooltip();
            }
            else
            {
                ComponentType componentType = TypeList<ComponentType, ComponentTypeList>.find( buildableName );
                if ( componentType != null )
                {
                    name = componentType.getName();
                    cost = componentType.getConstructionCosts();
                    tooltip = componentType.getTooltip();
                }
            }
            
            GUIContent content = getContent( name );
            // The box is at least a tenth of the screen wide even when the name is short.
            float width = Mathf.Max( style.CalcSize( content ).x, Screen.width * 0.1f );
            float height = style.CalcHeight( content, width );
            
            float tooltipMargin = GuiStyles.getIconMargin() * 0.75f;
            float contentHeight = height + tooltipMargin;
            
            float iconSize = GuiStyles.getIconSizeSmall();
            if ( cost != null )
            {
                // The cost row adds one small icon height plus a margin, and the box widens to 2.5
                // icons per resource. Example: 4 resources with 32-pixel icons need 320 pixels.
                contentHeight += iconSize + tooltipMargin;
                width = Mathf.Max( width, iconSize * 2.5f * cost.getCount() );
            }
            if ( isDeadEnd )
            {
                contentHeight += iconSize + tooltipMargin;
            }
            
            float tooltipHeight = 0;
            if ( tooltip != null )
            {
                float tooltipWidth = style.CalcSize( getContent( tooltip ) ).x + GuiStyles.getIconSizeSmall() + tooltipMargin;
                // The description can widen the box, but by no more than 1.75 times its current
                // width; the height then comes from wrapping at the final width.
                width = Mathf.Max( width,  Mathf.Min( tooltipWidth, width * 1.75f ) );
                tooltipHeight = style.CalcHeight( getContent( tooltip ), width ) + tooltipMargin;
                contentHeight += tooltipHeight;
            }
            
            GUIStyle tooltipStyle = getTooltipStyle();
            // The background box adds tooltipMargin of padding on every side, and x and y move in
            // by that amount before the contents are drawn.
            GUI.Box( new Rect( x, y, width + tooltipMargin * 2, contentHeight + tooltipMargin * 2 ), string.Empty, tooltipStyle );
            x += tooltipMargin;
            y += tooltipMargin;

            GUI.Label( new Rect( x, y, width, contentHeight ), name, style );
            // After the name, y advances by the name's height plus a full icon margin.
            y += height + margin;

            if ( tooltip != null )
            {
                GUI.Label( new Rect( x, y, width, tooltipHeight ), tooltip, style );
                y += tooltipHeight;
            }
            
            if ( cost != null )
            {
                // drawBox is false here, so the cost icons are drawn straight onto the tooltip
                // box, and maxCost turns each amount into a min-max range.
                renderResourceAmounts( cost, maxCost, x, y, false );
                y += iconSize + tooltipMargin;
            }
            
            if ( isDeadEnd )
            {
                // An empty-text description item shows just the dead-end icon with its frame.
                DescriptionItem descriptionItem = new DescriptionItem( string.Empty, ResourceList.StaticIcons.DeadEnd );
                renderDescriptionItem( x, y, descriptionItem );
            }
        }
        
        /// <summary>
        /// Draws the top-right status panel: colonist and bot counts, the time indicator with an
        /// optional day counter, optional wind and cloud-cover indicators, and finally the panel
        /// switch button. The panel's base width is 0.45 of the screen height. It grows by one
        /// indicator slot when cloud cover is shown, and shrinks by one when neither wind nor cloud
        /// cover is shown.
        /// </summary>
        public void renderGeneralPanel( GuiGeneralPanel generalPanel, GuiDefinitions.Callback callback )
        {
            // This panel uses half the standard icon margin for its spacing.
            int margin = GuiStyles.getIconMargin() / 2;
            int iconSize = GuiStyles.getIconSizeSmall();
            
            EnvironmentManager environmentManager = EnvironmentManager.getInstance();
            GUIStyle style = getLabelStyle( FontSize.Normal, FontStyle.Bold, TextAnchor.LowerLeft );
            float height = GuiStyles.getIconSize();
            float offsetY = margin;
            float iconOffsetY = offsetY + margin * 2;
            float indicatorHeight = iconSize;
            // Each indicator slot is a quarter of the base panel width (0.45 × 0.25 of the screen
            // height).
            float indicatorSize = Screen.height * 0.45f * 0.25f;
            float indicatorOffsetY = iconOffsetY;
            ResourceList resourceList = ResourceList.getInstance();
            
            float width = Screen.height * 0.45f;
            if ( environmentManager.isCloudCoverIndicatorVisible() )
            {
                width += indicatorSize + margin * 2;
            }
            else if ( !environmentManager.isWindIndicatorVisible() )
            {
                width -= indicatorSize + margin * 2;
            }
            
            float offsetX = Screen.width - width - margin;
            // The panel box sits one margin in from the right edge, and content starts three
            // margins inside its left edge.
            renderBigBox( new Rect( offsetX, offsetY, width, height ), true );
            offsetX += margin * 3;

            Rect iconRect = new Rect( offsetX, iconOffsetY, iconSize, iconSize );
            GUI.DrawTexture( iconRect, resourceList.Ui.Icon );
            // The label rect is widened to 2.25 icons so the count text fits to the right of the
            // image that getContent adds on top of the icon frame.
            iconRect.width *= 2.25f;
            GUI.Label( iconRect, getContent( generalPanel.getColonistCountString(), resourceList.Icons.Male, StringList.get( "colonists" ) ), style );
            offsetX += iconRect.width + margin;

            iconRect = new Rect( offsetX, iconOffsetY, iconSize, iconSize );
            GUI.DrawTexture( iconRect, resourceList.Ui.Icon );
            iconRect.width *= 2.25f;
            GUI.Label( iconRect, getContent( generalPanel.getBotCountString(), resourceList.Icons.Bot, StringList.get( "bots" ) ), style );
            offsetX += iconRect.width + margin;
            
            renderIndicator( new Rect( offsetX, indicatorOffsetY, indicatorSize, indicatorHeight ), environmentManager.getTimeIndicator(), style );

            // Extra indicator for displaying the time count after the game has ended.
            Challenge challenge = ChallengeManager.getInstance().getCurrentChallenge();
            if ( challenge != null && challenge.anyObjetiveRequiresTimer() )
            {
                GUI.color = Color.gray;
                GUIStyle timeIndicatorStyle = new GUIStyle( style );
                timeIndicatorStyle.alignment = TextAnchor.MiddleCenter;
                // The day number is game time divided by the length of one day, truncated toward
                // zero. Example: game time 250 with 100-unit days shows day 2.
                int currentDay = ( int )( Colony.getInstance().getGameTime() / EnvironmentManager.getInstance().getTime1Day() );
                GUI.Label( new Rect( offsetX + indicatorSize * 0.1f, indicatorOffsetY, indicatorSize, indicatorHeight ), currentDay + StringList.get( "charts_day_initial" ), timeIndicatorStyle );
                // GUI.color is set back to white after the gray day label, not to any earlier
                // value.
                GUI.color = Color.white;
            }
            
            if ( environmentManager.isWindIndicatorVisible() )
            {
                // Each extra indicator moves one slot plus two margins to the right of the
                // previous one, in the same order the width was reserved above.
                offsetX += indicatorSize + margin * 2;
                renderIndicator( new Rect( offsetX, indicatorOffsetY, indicatorSize, indicatorHeight ), environmentManager.getWindIndicator(), style );
            }
            
            if ( environmentManager.isCloudCoverIndicatorVisible() )
            {
                offsetX += indicatorSize + margin * 2;
                renderIndicator( new Rect( offsetX, indicatorOffsetY, indicatorSize, indicatorHeight ), environmentManager.getCloudCoverIndicator(), style );
            }
            
            renderSwitchPanelButton( callback );
        }

        /// <summary>
        /// Shows a scrolling strip of items along the bottom of the screen when the ticker is
        /// visible, and always draws the arrow button that toggles it. Items sit getMaxOffset
        /// apart, and the whole strip is shifted left by getOffset slots. Example: offset 1.5 and
        /// max offset 200 start the first item at x = -300.
        /// </summary>
        public void renderTicker( GuiTicker ticker )
        {
            int margin = GuiStyles.getIconMargin() / 2;
            if ( ticker.isVisible() )
            {
                float iconSize = GuiStyles.getIconSizeSmall();
                float itemHeight = iconSize + iconSize * 0.25f;
                float itemY = Screen.height - iconSize * 2;
                float itemX = -ticker.getOffset() * ticker.getMaxOffset();
                // The strip's box extends 10 pixels past both screen edges so its borders stay off
                // screen.
                GUI.Box( new Rect( -10, itemY, Screen.width + 20, itemHeight ), string.Empty, getBoxStyle() );
                
                int itemCount = ticker.getItemCount();
                
                GUIStyle style = getLabelStyle( FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft );
                
                Texture2D textureBackground = ResourceList.getInstance().Ui.Icon;
                // The item icons are centred vertically inside the strip, which is a quarter icon
                // taller than an icon.
                itemY += ( itemHeight - iconSize ) * 0.5f;
                for ( int index = 0; index < itemCount; ++index )
                {
                    GuiTickerItem item = ticker.getItem( index );
                    GUI.DrawTexture( new Rect( itemX, itemY, iconSize, iconSize ), textureBackground );
                    GUI.Label( new Rect( itemX, itemY, style.CalcSize( item.getContent() ).x, iconSize ), item.getContent(), style );
                    itemX += ticker.getMaxOffset();
                }
            }
            
            // The arrow points down while the ticker is shown and up while it is hidden, at the
            // bottom centre of the screen.
            Texture2D textureArrow = ticker.isVisible() ? ResourceList.getInstance().TextureTickerArrowDown : ResourceList.getInstance().TextureTickerArrowUp;
            float arrowX = Screen.width * 0.5f;
            float arrowSize = GuiStyles.getIconSize();
            float arrowHeight = arrowSize * 0.25f;
            if ( renderButton( new Rect( arrowX - arrowSize * 0.5f, Screen.height - arrowHeight - margin, arrowSize, arrowHeight ), textureArrow, null ) )
            {
                ticker.setVisible( !ticker.isVisible() );
            }
        }
        
        /// <summary>
        /// Draws the resource grid panel in the top-right corner, shifted down by the panel's y
        /// offset. The panel is 0.3 screen heights wide per four columns. The row count comes from
        /// the total resource amounts with a ceiling division: 10 resources in 4 columns give 9 / 4
        /// + 1 = 3 rows, and zero resources still give one row because -1 / 4 truncates to 0.
        /// </summary>
        public void renderResourcePanel( GuiResourcePanel resourcePanel, GuiDefinitions.Callback callback )
        {
            float offset = GuiStyles.getIconMargin() * 0.75f;
            float iconSize = GuiStyles.getIconSizeSmall();
            ResourceAmounts allResources = Resource.getTotalAmounts();
            int columns = resourcePanel.getColumns();
            float width = Screen.height * 0.3f * columns / 4.0f;
            float x = Screen.width - width - GuiStyles.getIconMargin() * 0.5f;
            float y = GuiStyles.getIconMargin() * 0.5f + resourcePanel.getYOffset();
            int rows = ( allResources.getCount() - 1 ) / columns + 1;
            float rowHeight = iconSize + offset;
            float height = rows * rowHeight + offset * 2;

            float iconOverlaySize = iconSize * 0.5f;
            float iconOverlayMargin = iconOverlaySize * 0.5f;
            // The inner width, less an offset on each side, is split into equal cells per column.
            float cellSize = ( width - offset * 2 ) / columns;
            
            // The third argument asks for the top-right corner from the non-inverted texture
            // whenever the panel is shifted down from its default position.
            renderBigBox( new Rect( x, y, width, height ), true, resourcePanel.getYOffset() != 0.0f );
            x += offset * 1.5f;
            y += offset * 1.5f;

            GUIStyle style = getLabelStyle( FontSize.Normal, FontStyle.Bold, TextAnchor.LowerLeft );

            float startX = x;
            float startY = y;
            int column = 0;
            Rect rectIcon = new Rect( 0, 0, cellSize, iconSize );
            Rect rectIconOverlay = new Rect( 0, 0, iconOverlaySize, iconOverlaySize );
            int resourceTypeCount = resourcePanel.getResourceInfoCount();
            for ( int iResourceType = 0; iResourceType < resourceTypeCount; ++iResourceType )
            {
                ResourceInfo resourceInfo = resourcePanel.getResourceInfo( iResourceType );
                
                Texture2D overlay = null;
                // Usage overlays appear only for resource types flagged Used that have part of
                // their amount in use. Example with amount 10: free 0 gives AllUsed, free 4 (8 <
                // 10) gives ManyUsed, and free 6 (12 >= 10) gives SomeUsed.
                if ( resourceInfo.getResourceType().hasFlag( ResourceType.EFlags.Used ) && resourceInfo.getAmount() != resourceInfo.getFreeAmount() )
                {
                    if ( resourceInfo.getFreeAmount() == 0 )
                    {
                        overlay = ResourceList.StaticIcons.AllUsed;
                    }
                    else if ( resourceInfo.getFreeAmount() * 2 < resourceInfo.getAmount() )
                    {
                        overlay = ResourceList.StaticIcons.ManyUsed;
                    }
                    else if ( resourceInfo.getFreeAmount() < resourceInfo.getAmount() )
                    {
                        overlay = ResourceList.StaticIcons.SomeUsed;
                    }
                }
                
                GUIContent content = resourceInfo.getContent();
                rectIcon.x = x;
                rectIcon.y = y;
                // The frame uses rectIcon.height for both sides so it stays square, while the
                // label beside it spans the whole cell.
                GUI.DrawTexture( new Rect( rectIcon.x, rectIcon.y, rectIcon.height, rectIcon.height ), ResourceList.getInstance().Ui.Icon );
                GUI.Label( rectIcon, content, style );
                if ( overlay != null )
                {
                    // The overlay is half an icon in size and centred on the icon's top-right
                    // corner, so it sticks out past the frame.
                    rectIconOverlay.x = rectIcon.x + iconSize - iconOverlayMargin;
                    rectIconOverlay.y = rectIcon.y - iconOverlayMargin;
                    GUI.DrawTexture( rectIconOverlay, overlay );
                }

                // After the last column, x returns to the first column and y moves down one row
                // height; otherwise x moves one cell to the right.
                ++column;
                if ( column == columns )
                {
                    x = startX;
                    y += rowHeight;
                    column = 0;
                }
                else
                {
                    x += cellSize;
                }
            }
            
            renderSwitchPanelButton( callback );
        }
        
        /// <summary>
        /// Shows the challenge objective in a tooltip-style box centred at the top of the screen, a
        /// quarter icon below the edge and at most a quarter of the screen wide.
        /// </summary>
        public void renderChallengePanel( Challenge challenge )
        {
            GUIStyle style = getTooltipStyle();
            GUIContent content = getContent( challenge.getObjectiveDescription() );
            float width = Mathf.Min( style.CalcSize( content ).x, Screen.width * 0.25f );
            float height = style.CalcHeight( content, width );

            GUI.Box( new Rect( Screen.width * 0.5f - width * 0.5f, GuiStyles.getIconSize() * 0.25f, width, height ), challenge.getObjectiveDescription(), style );
        }
        
        /// <summary>
        /// Draws the small panel switch button in the top-right corner; pressing it invokes the
        /// callback with null.
        /// </summary>
        private void renderSwitchPanelButton( GuiDefinitions.Callback callback )
        {
            float iconSize = GuiStyles.getIconSizeSmall();
            int margin = GuiStyles.getIconMargin();
            // The tooltip adds the T key, highlighted through Util.buildHighlighted, after the
            // localised text.
            GUIContent tooltip = getContent( null, null, StringList.get( "tooltip_switch_panel" ) + " (" + Util.buildHighlighted( InputAction.keycodeToString( KeyCode.T ) ) + ")" );
            ResourceList resourceList = ResourceList.getInstance();
            
            GUIStyle styleButtonSwitch = GuiStyles.getInstance().getButtonStyle( FontSize.Normal, FontStyle.Normal, 1.0f );
            // The three backgrounds are assigned straight onto the style returned by
            // getButtonStyle, without copying it first.
            styleButtonSwitch.normal.background = resourceList.Ui.ButtonSwitch;
            styleButtonSwitch.hover.background = resourceList.Ui.ButtonSwitchHover;
            styleButtonSwitch.active.background = resourceList.Ui.ButtonSwitchActive;

            if ( GUI.Button( new Rect( Screen.width - iconSize * 0.75f - margin, margin - iconSize * 0.25f, iconSize, iconSize ), tooltip, styleButtonSwitch ) )
            {
                callback( null );
            }
        }
        
        /// <summary>
        /// Draws a horizontal bar with optional leading icons and centred shadowed text. An
        /// invisible label covering the whole rect carries the tooltip. Each icon is a square as
        /// tall as the rect and uses up that much width from the left. Example: a 200 × 40 rect
        /// with one icon leaves a bar at x + 44, 156 wide, 28 tall and 6 down; a ratio of 0.5 fills
        /// 78 pixels.
        /// </summary>
        public void renderIndicator( Rect rect, Indicator indicator, GUIStyle style )
        {
            float ratio = indicator.getUiRatio();
            
            float borderWidth = 0.0f;
            // The gap after the icons is 2% of the rect's original width, measured before any icon
            // space is taken.
            float iconMargin = rect.width * 0.02f;
            string text = indicator.getText();
            
            GUI.Label( rect, getContent( null, null, indicator.getTooltip() ) );
            
            int iconCount = indicator.getIconCount();
            for ( int iIcon = 0; iIcon < iconCount; iIcon++ )
            {
                Texture2D icon = indicator.getIcon( iIcon );
                Rect iconRect = rect;
                iconRect.width = iconRect.height;
                GUI.DrawTexture( iconRect, ResourceList.getInstance().Ui.Icon );
                GUI.DrawTexture( iconRect, icon );
                rect.x += iconRect.width;
                rect.width -= iconRect.width;
            }
            
            rect.x += iconMargin;
            rect.width -= iconMargin;
            // The bar uses the middle 70% of the height, leaving 15% above and below.
            rect.y += rect.height * 0.15f;
            rect.height *= 0.7f;
            
            // The background texture is requested by the bar's width-to-height aspect.
            float aspect = rect.width / rect.height;
            GUI.DrawTexture( rect, GuiStyles.getInstance().getBarBackgroundTexture( aspect ) );
            
            Texture2D texture = ResourceList.getInstance().TextureBar;
            GUI.color = indicator.getColor();
            // borderWidth is zero, so the fill starts at the bar's edge and its width is exactly
            // ratio times the bar width.
            Rect rectHealth = new Rect( rect.x + borderWidth, rect.y + borderWidth, ( rect.width - borderWidth * 2 ) * ratio, rect.height - borderWidth * 2 );
            GUI.DrawTexture( rectHealth, texture );
            
            // The text area is expanded by the margin above and below before the label is centred
            // on the bar.
            rect.y -= iconMargin;
            rect.height += iconMargin * 2;
            Vector2 labelSize = style.CalcSize( getContent( text ) );
            rect.x = rect.x + rect.width * 0.5f - labelSize.x * 0.5f;
            rect.y = rect.y + rect.height * 0.5f - labelSize.y * 0.5f;
            // The text is drawn twice for a drop shadow: black one pixel down and right, then
            // white in place. GUI.color is left white afterwards.
            GUI.color = Color.black;
            rect.x += 1;
            rect.y += 1;
            GUI.Label( rect, text, style );
            GUI.color = Color.white;
            rect.x -= 1;
            rect.y -= 1;
            GUI.Label( rect, text, style );
        }
        
        /// <summary>
        /// Draws a vertical bar with its icon underneath, filling from the bottom up by getRatio.
        /// The bar is 70% of the rect width and centred, and its height is what remains above the
        /// icon. Example: bar height 100 and ratio 0.25 put the fill top at 75 pixels down with a
        /// height of 25, less a border of 5% of the original rect width on each side.
        /// </summary>
        public void renderIndicatorVertical( Rect rect, Indicator indicator, GUIStyle style )
        {
            float ratio = indicator.getRatio();
            
            float borderWidth = rect.width * 0.05f;
            float iconMargin = rect.width * 0.05f;
            GUIContent labelContent = new GUIContent();
            labelContent.tooltip = indicator.getTooltip();
            GUI.Label( rect, labelContent );
            
            Rect iconRect = rect;
            iconRect.height = iconRect.width;
            // The icon is a square as wide as the rect, moved down to the bottom of the rect plus
            // iconMargin, and then moved down by iconMargin again.
            iconRect.y += rect.height - iconRect.height + iconMargin;
            iconRect.y += iconMargin;
            GUI.DrawTexture( iconRect, ResourceList.getInstance().Ui.Icon );
            GUI.DrawTexture( iconRect, indicator.getIcon() );

            rect.x += rect.width * 0.15f;
            rect.width *= 0.7f;
            rect.height -= iconRect.height + iconMargin * 2;
            
            float aspect = rect.height / rect.width;
            GUI.DrawTexture( rect, GuiStyles.getInstance().getVerticalBarBackgroundTexture( aspect ) );
            
            GUI.color = indicator.getColor();
            
            Texture2D texture = ResourceList.getInstance().TextureBarVertical;
            float barY = rect.y + ( 1.0f - ratio ) * rect.height;
            float barHeight = ratio * rect.height;
            Rect barRect = new Rect( rect.x + borderWidth, barY + borderWidth, rect.width - borderWidth * 2, barHeight - borderWidth * 2 );
            GUI.DrawTexture( barRect, texture );
            GUI.color = Color.white;
        }
        
        /// <summary>
        /// Draws a framed icon followed by text and returns the width used, so callers can place
        /// the next item after it. The width is measured from the text alone and then the content
        /// is rebuilt with icon and tooltip, since getContent reuses one object and the measurement
        /// must be taken before it is overwritten.
        /// </summary>
        public float renderDescriptionItem( float x, float y, DescriptionItem descriptionItem )
        {
            float iconSize = GuiStyles.getIconSizeSmall();
            GUIContent content = getContent( descriptionItem.getText() );
            GUIStyle style = getLabelStyle( FontSize.Normal, FontStyle.Bold, TextAnchor.UpperLeft );
            float width = style.CalcSize( content ).x + iconSize + GuiStyles.getIconMargin();
            
            content = getContent( descriptionItem.getText(), descriptionItem.getIcon(), descriptionItem.getTooltip() );
            
            GUI.DrawTexture( new Rect( x, y, iconSize, iconSize ), ResourceList.getInstance().Ui.Icon );
            GUI.Label( new Rect( x, y, width, iconSize ), content, style );
            
            return width;
        }
        
        /// <summary>
        /// When resources is null, requiredCount and count are zero and nothing is drawn.
        /// With alternative set, a "|" separator half an icon wide goes between entries,
        /// but not after the last one.
        /// </summary>
        public void renderResourceConsumption( System.Collections.Generic.List<ResourceType> resources, float x, float y, string hint, bool alternative )
        {
            // When a hint is given, each tooltip reads as the hint, a colon, then the resource
            // name.
            int requiredCount = ( resources != null ) ? resources.Count : 0;
            int iconSize = GuiStyles.getIconSizeSmall();
            int count = requiredCount;
            for ( int i = 0; i < count; ++i )
            {
                Texture2D texture = ( i < requiredCount ) ? resources[ i ].getIcon() : ResourceList.getInstance().TextureSlot;
                string resourceName = ( i < requiredCount ) ? resources[ i ].getName() : string.Empty;
                if ( hint != null )
                {
                    resourceName = hint + ": " + resourceName;
                }

                // Each icon advances x by one icon width, and the separator, when present, by a
                // further half icon.
                renderIcon( x, y, iconSize, texture, resourceName );
                x += iconSize;
                
                if ( alternative && i < count - 1 )
                {
                    float sep = iconSize * 0.5f;
                    GUI.Label( new Rect( x, y, sep, iconSize ), "|", getLabelStyle( FontSize.Normal, FontStyle.Bold, TextAnchor.MiddleCenter ) );
                    x += sep;
                }
            }
        }
        
        /// <summary>
        /// Draws one framed icon per production item side by side at x + i × iconSize, with no
        /// separators; a null list draws nothing. A non-null hint prefixes each tooltip as "hint:
        /// name".
        /// </summary>
        public void renderItemProduction( System.Collections.Generic.List<ProductionItem> items, float x, float y, string hint )
        {
            int productionCount = ( items != null ) ? items.Count : 0;
            int iconSize = GuiStyles.getIconSizeSmall();
            for ( int i = 0; i < productionCount; ++i )
            {
                Texture2D texture = items[ i ].getResourceType().getIcon();
                string resourceName = items[ i ].getName();
                if ( hint != null )
                {
                    resourceName = hint + ": " + resourceName;
                }
                
                renderIcon( x + i * iconSize, y, iconSize, texture, resourceName );
            }
        }

        /// <summary>
        /// The background defaults to the standard icon frame. With a tooltip the image is drawn
        /// through a label so hovering shows the text; with a null tooltip it is drawn as a plain
        /// texture with no hover text.
        /// </summary>
        public void renderIcon( float x, float y, int size, Texture2D texture, string tooltip, Texture2D background = null )
        {
            if ( background == null )
            {
                background = ResourceList.getInstance().Ui.Icon;
            }
            
            Rect rect = new Rect( x, y, size, size );
            GUI.DrawTexture( rect, background );
            
            if ( tooltip != null )
            {
                GUI.Label( rect, getContent( null, texture, tooltip ), getLabelStyle() );
            }
            else
            {
                GUI.DrawTexture( rect, texture );
            }
        }

        /// <summary>
        /// The short form draws a box around the amounts and shows single values rather than
        /// ranges.
        /// </summary>
        public void renderResourceAmounts( ResourceAmounts amounts, float x, float y, int limit = int.MaxValue )
        {
            renderResourceAmounts( amounts, null, x, y, true, limit );
        }
        
        /// <summary>
        /// Lays out up to limit resource amounts in cells 2.5 icons plus a margin wide, optionally
        /// inside a box titled with the amounts' name. Example: 32-pixel icons and a 10-pixel
        /// margin give 90-pixel cells, so 3 amounts need a 270-pixel box. A title makes the box
        /// taller by its text height, at least as wide as the title plus margins, and moves the
        /// icons below it.
        /// </summary>
        public void renderResourceAmounts( ResourceAmounts amounts, ResourceAmounts maxAmounts, float x, float y, bool drawBox, int limit = int.MaxValue )
        {
            float iconSize = GuiStyles.getIconSizeSmall();
            int iconMargin = GuiStyles.getIconMargin();
            string name = amounts.getName();
            GUIStyle labelStyle = new GUIStyle( getLabelStyle( FontSize.Large, FontStyle.Bold, TextAnchor.UpperLeft ) );
            GUIStyle boxStyle = getBoxStyle( FontSize.Large, FontStyle.Bold, FontType.Normal );
            labelStyle.alignment = TextAnchor.MiddleLeft;
            // The label style is copied and its margin cleared, so the amount text sits right
            // against the cell's left edge where the image begins.
            labelStyle.margin = new RectOffset( 0, 0, 0, 0 );
            
            float offsetX = 0.0f;
            float offsetY = 0.0f;
            float cellWidth = iconSize * 2.5f + iconMargin;

            if ( drawBox )
            {
                offsetY = iconMargin;
                offsetX = iconMargin;
                // The box width counts only the cells actually drawn, so a limit smaller than the
                // count narrows it.
                float width = cellWidth * Mathf.Min( amounts.getCount(), limit );
                float height = iconSize + iconMargin * 2;
                if ( name != null )
                {
                    Vector2 size = labelStyle.CalcSize( getContent( name ) );
                    height += size.y;
                    width = Mathf.Max( width, size.x + iconMargin * 2 );
                    GUI.Box( new Rect( x, y, width, height ), name, boxStyle );
                    y += size.y;
                }
                else
                {
                    GUI.Box( new Rect( x, y, width, height ), string.Empty, boxStyle );
                }
            }
            
            x += offsetX;
            y += offsetY;
            int count = amounts.getCount();
            for ( int i = 0; i < count && i < limit; ++i )
            {
                ResourceAmount ra = amounts.get( i );
                Texture2D icon = ra.getResourceType().getIcon();
                // With maxAmounts, the text becomes the low value, a dash, and the high value
                // looked up by the same resource type, such as 20-60; otherwise it is just the
                // amount.
                string amount = ( maxAmounts == null ) ? ra.getAmount().ToString() : ra.getAmount() + "-" + maxAmounts.getAmount( ra.getResourceType() );
                GUIContent text = getContent( amount, icon, ra.getResourceType().getName() );
                GUI.DrawTexture( new Rect( x, y, iconSize, iconSize ), ResourceList.getInstance().Ui.Icon );
                GUI.Label( new Rect( x, y, labelStyle.CalcSize( text ).x, iconSize ), text, labelStyle );
                x += cellWidth;
            }
        }
        
        /// <summary>
        /// The info panel renderer is created on first use with this instance and reused
        /// afterwards.
        /// </summary>
        public void renderInfoPanel( GuiInfoPanel panel, GuiDefinitions.Callback helpCallback, GuiDefinitions.Callback closeCameraCallback, GuiDefinitions.Callback panelCallback, float baseline )
        {
            if ( mInfoPanelRenderer == null )
            {
                mInfoPanelRenderer = new GuiInfoPanelRenderer( this );
            }

            mInfoPanelRenderer.render( panel, helpCallback, closeCameraCallback, panelCallback, baseline );
        }
        
        /// <summary>
        /// Stacks messages upward from the baseline, one icon height plus half a margin apart. Each
        /// message's render offset slides it left by offset × half the screen height, for example
        /// 0.5 on a 1000-pixel screen gives 250 pixels. It also adds offset × icon size to a
        /// running downward shift applied to every message above it, which lets those messages drop
        /// as one slides away.
        /// </summary>
        public void renderMessageLog( MessageLog messageLog, float baseline )
        {
            int margin = GuiStyles.getIconMargin();
            int iconSize = GuiStyles.getIconSize();
            float x = margin;
            float y = baseline - margin - iconSize;
            int messageCount = messageLog.getMessageCount();
            float offsetY = 0;
            for ( int iMessage = 0; iMessage < messageCount; ++iMessage )
            {
                Message message = messageLog.getMessage( iMessage );
                float messageOffset = message.getRenderOffset();
                renderMessage( x - messageOffset * Screen.height * 0.5f, y + offsetY, message );
                offsetY += messageOffset * iconSize;
                y -= iconSize + margin * 0.5f;
            }
        }
        
        /// <summary>
        /// Draws a message as a five-icon-wide button with its icon on the left, an optional target
        /// icon on the right and the description between them. A flashing message switches to the
        /// main UI colour and the active button texture.
        /// </summary>
        private void renderMessage( float x, float y, Message message )
        {
            int margin = GuiStyles.getIconMargin();
            int iconSize = GuiStyles.getIconSize();
            float buttonWidthRatio = 5.0f;
            float buttonWidth = iconSize * buttonWidthRatio;
            float iconMargin = margin * 0.25f;
            
            GUIStyle styleText = new GUIStyle( getLabelStyle( FontSize.Normal, FontStyle.Normal ) );
            Rect rect = new Rect( x, y, iconSize * buttonWidthRatio, iconSize );
            
            // Both styles are copies, so the flashing colour and texture, the bold font and the
            // font-size shrinking below change only this message.
            GUIStyle styleButton = new GUIStyle( GuiStyles.getInstance().getExtraButtonStyle( FontSize.Large, buttonWidthRatio ) );
            styleText.fontStyle = FontStyle.Bold;
            float flashing = message.getFlashing();
            if ( flashing > 0.0f )
            {
                styleText.normal.textColor = GuiStyles.UiColorMain;
                styleButton.normal.background = GuiStyles.getInstance().getButtonActiveTexture( buttonWidthRatio );
            }
            if ( GUI.Button( rect, new GUIContent( string.Empty, null, StringList.get( "tooltip_message" ) ), styleButton ) )
            {
                message.onClick( Event.current.button );
                // Using the event marks the click as consumed, so GUI code later in the same pass
                // does not respond to it.
                Event.current.Use();
            }
            
            Rect iconRect = rect;
            iconRect.width = iconRect.height;
            iconRect.x += iconMargin;
            iconRect.y += iconMargin;
            iconRect.height -= iconMargin * 2;
            iconRect.width -= iconMargin * 2;
            GUI.DrawTexture( iconRect, message.getIcon() );
            
            if ( message.getTargetIcon() != null )
            {
                // The target icon is placed flush against the button's right edge, inside the same
                // inset as the left icon.
                iconRect.x = x + buttonWidth - iconRect.width - iconMargin;
                GUI.DrawTexture( iconRect, message.getTargetIcon() );
            }

            // The text area excludes one icon width at each end, whether or not a target icon is
            // present.
            Rect textRect = rect;
            textRect.x += iconSize;
            textRect.width -= iconSize * 2;
            textRect.y += iconMargin;
            textRect.height -= iconMargin * 2;
            styleText.alignment = TextAnchor.MiddleLeft;
            GUIContent text = getContent( message.getDescription() );
            int fontSize = styleText.fontSize;
            // Text that wraps taller than its area shrinks to 90% and, if still too tall, to 80%
            // of the original size. Example: size 20 becomes 18, then 16; no further step follows.
            if ( styleText.CalcHeight( text, textRect.width ) > textRect.height )
            {
                styleText.fontSize = fontSize * 90 / 100;
                if ( styleText.CalcHeight( text, textRect.width ) > textRect.height )
                {
                    styleText.fontSize = fontSize * 80 / 100;
                }
            }
            GUI.Label( textRect, text, styleText );
        }
        
        /// <summary>
        /// Shows rich text centred horizontally, at most 45% of the screen wide, with its top at
        /// 90% of the free vertical space. Example: a 50-pixel-tall toast on a 1000-pixel screen
        /// sits at y = 855. The background box extends half a margin beyond the text on every side.
        /// </summary>
        public void renderToast( GuiToast toast )
        {
            GUIStyle styleLabel = new GUIStyle( getLabelStyle( FontSize.Large, FontStyle.Normal ) );
            styleLabel.alignment = TextAnchor.MiddleCenter;
            styleLabel.richText = true;
            Rect rect = new Rect();
            rect.width = Mathf.Min( styleLabel.CalcSize( getContent( toast.getText() ) ).x + GuiStyles.getIconMargin(), Screen.width * 0.45f );
            rect.height = styleLabel.CalcHeight( getContent( toast.getText() ), rect.width );
            rect.x = ( Screen.width - rect.width ) * 0.5f;
            rect.y = ( Screen.height - rect.height ) * 0.9f;
            float margin = GuiStyles.getIconMargin() * 0.5f;
            Rect rectBox = rect;
            rectBox.x -= margin;
            rectBox.y -= margin;
            rectBox.width += margin * 2.0f;
            rectBox.height += margin * 2.0f;
            GUI.Box( rectBox, string.Empty, getTooltipStyle() );
            GUI.Label( rect, toast.getText(), styleLabel );
        }
        
        /// <summary>
        /// Menu buttons are one icon tall, five icons wide for the Huge font and four icons wide
        /// for every other size.
        /// </summary>
        public static Vector2 getMenuButtonSize( FontSize fontSize )
        {
            Vector2 size = new Vector2();
            if ( fontSize == FontSize.Huge )
            {
                size.y = GuiStyles.getIconSize();
                size.x = size.y * 5.0f;
            }
            else
            {
                size.y = GuiStyles.getIconSize();
                size.x = size.y * 4.0f;
            }
            
            return size;
        }
        
        /// <summary>
        /// Draws a nine-slice box: four corners of two margins each, edges stretched along one axis
        /// and the centre stretched along both, cut from the texture at 0.26 and 0.74 in each
        /// direction. Texture coordinates start at the bottom, so the 0.74 to 1 band is the top of
        /// the texture. With dontCutTopRight, that one corner comes from the non-inverted texture.
        /// </summary>
        public void renderBigBox( Rect rect, bool inverted = false, bool dontCutTopRight = false )
        {
            int margin = GuiStyles.getIconMargin();
            Texture2D texture = inverted ? ResourceList.getInstance().Ui.BigBoxInverted : ResourceList.getInstance().Ui.BigBox;
            
            float sideMargin = margin * 2;
            
            float height = rect.height - sideMargin * 2;
            float width = rect.width - sideMargin * 2;
            
            float posX = rect.x + rect.width - sideMargin;
            float posY = rect.y + rect.height - sideMargin;
            
            GUI.DrawTextureWithTexCoords( new Rect( rect.x, rect.y, sideMargin, sideMargin ), texture, new Rect( 0.0f, 0.74f, 0.26f, 0.26f ) );
            GUI.DrawTextureWithTexCoords( new Rect( rect.x + sideMargin, rect.y, width, sideMargin ), texture, new Rect( 0.26f, 0.74f, 0.48f, 0.26f ) );
            if ( dontCutTopRight )
            {
                GUI.DrawTextureWithTexCoords( new Rect( posX, rect.y, sideMargin, sideMargin ), ResourceList.getInstance().Ui.BigBox, new Rect( 0.74f, 0.74f, 0.26f, 0.26f ) );
            }
            else
            {
                GUI.DrawTextureWithTexCoords( new Rect( posX, rect.y, sideMargin, sideMargin ), texture, new Rect( 0.74f, 0.74f, 0.26f, 0.26f ) );
            }
            GUI.DrawTextureWithTexCoords( new Rect( rect.x, rect.y + sideMargin, sideMargin, height ), texture, new Rect( 0.0f, 0.26f, 0.26f, 0.48f ) );
            GUI.DrawTextureWithTexCoords( new Rect( rect.x + sideMargin, rect.y + sideMargin, width, height ), texture, new Rect( 0.26f, 0.26f, 0.48f, 0.48f ) );
            GUI.DrawTextureWithTexCoords( new Rect( posX, rect.y + sideMargin, sideMargin, height ), texture, new Rect( 0.74f, 0.26f, 0.26f, 0.48f ) );
            GUI.DrawTextureWithTexCoords( new Rect( rect.x, posY, sideMargin, sideMargin ), texture, new Rect( 0.0f, 0.0f, 0.26f, 0.26f ) );
            GUI.DrawTextureWithTexCoords( new Rect( rect.x + sideMargin, posY, width, sideMargin ), texture, new Rect( 0.26f, 0.0f, 0.48f, 0.26f ) );
            GUI.DrawTextureWithTexCoords( new Rect( posX, posY, sideMargin, sideMargin ), texture, new Rect( 0.74f, 0.0f, 0.26f, 0.26f ) );
        }
        
        /// <summary>
        /// The button is centred horizontally on pos.x with its top edge at pos.y.
        /// </summary>
        public bool renderBackButton( Vector2 pos )
        {
            Vector2 buttonSize = getMenuButtonSize( FontSize.VeryLarge );
            Rect buttonRect = new Rect( pos.x - buttonSize.x * 0.5f, pos.y, buttonSize.x, buttonSize.y );
            return renderTitleButton( buttonRect, StringList.get( "back" ), FontSize.VeryLarge );
        }
        
        public bool renderBackButton()
        {
            // The default back button sits at the horizontal centre, 85% of the way down the
            // screen.
            return renderBackButton( new Vector2( Screen.width * 0.5f, Screen.height * 0.85f ) );
        }

        /// <summary>
        /// Draws a big button with a null sound, so the default click plays, and returns true only
        /// on the frame it is pressed.
        /// </summary>
        public bool renderTitleButton( Rect rect, string text, FontSize fontSize, bool playSound = true )
        {
            if ( renderBigButton( rect, text, fontSize, null ) )
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Every renderButton overload plays the given sound, or the default menu click when it is
        /// null, and returns true only on the frame the button is pressed. A non-null NoSound
        /// definition suppresses the click because it replaces the default.
        /// </summary>
        public bool renderButton( Rect rect, string text, GUIStyle style, SoundDefinition sound = null )
        {
            if ( GUI.Button( rect, text, style ) )
            {
                AudioPlayer.getInstance().play( sound ?? SoundListMenu.getInstance().ButtonClick );
                return true;
            }
            
            return false;
        }
        
        public bool renderButton( Rect rect, GUIContent content, SoundDefinition sound = null )
        {
            // The overloads without an explicit style pick the large bold button style by the
            // rect's width-to-height aspect.
            GUIStyle style = GuiStyles.getInstance().getButtonStyle( FontSize.Large, FontStyle.Bold, rect.width / rect.height );
            if ( GUI.Button( rect, content, style ) )
            {
                AudioPlayer.getInstance().play( sound ?? SoundListMenu.getInstance().ButtonClick );
                return true;
            }
            
            return false;
        }

        public bool renderButton( Rect rect, Texture2D image, SoundDefinition sound = null )
        {
            GUIStyle style = GuiStyles.getInstance().getButtonStyle( FontSize.Large, FontStyle.Bold, rect.width / rect.height );
            if ( GUI.Button( rect, image, style ) )
            {
                AudioPlayer.getInstance().play( sound ?? SoundListMenu.getInstance().ButtonClick );
                return true;
            }
            
            return false;
        }

        public bool renderButton( Rect rect, string text, SoundDefinition sound = null )
        {
            GUIStyle style = GuiStyles.getInstance().getButtonStyle( FontSize.Large, FontStyle.Bold, rect.width / rect.height );
            if ( GUI.Button( rect, text, style ) )
            {
                AudioPlayer.getInstance().play( sound ?? SoundListMenu.getInstance().ButtonClick );
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Wide buttons with an aspect above 1.5 use the big text-button style, and squarer ones
        /// the big button style. Example: 280 × 40 has an aspect of 7 and gets the text style.
        /// </summary>
        public bool renderBigButton( Rect rect, string text, FontSize fontSize = FontSize.Huge, SoundDefinition sound = null )
        {
            float aspect = rect.width / rect.height;
            
            GUIStyle style;
            if ( aspect > 1.5f )
            {
                style = GuiStyles.getInstance().getBigTextButtonStyle( fontSize, aspect );
            }
            else
            {
                style = GuiStyles.getInstance().getBigButtonStyle( fontSize, aspect );
            }
            
            if ( GUI.Button( rect, text, style ) )
            {
                AudioPlayer.getInstance().play( sound ?? SoundListMenu.getInstance().ButtonClick );
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// The GUIContent overload always uses the big button style whatever the aspect.
        /// </summary>
        public bool renderBigButton( Rect rect, GUIContent content, FontSize fontSize = FontSize.Huge, SoundDefinition sound = null )
        {
            GUIStyle style = GuiStyles.getInstance().getBigButtonStyle( fontSize, rect.width / rect.height );
            if ( GUI.Button( rect, content, style ) )
            {
                AudioPlayer.getInstance().play( sound ?? SoundListMenu.getInstance().ButtonClick );
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Fills in and returns the one shared GUIContent, so a reference kept by a caller changes
        /// on the next getContent call. Each result has to be measured or drawn before getContent
        /// is called again.
        /// </summary>
        public GUIContent getContent( string text, Texture2D image = null, string tooltip = null )
        {
            mTempContent.text = text;
            mTempContent.image = image;
            mTempContent.tooltip = tooltip;
            return mTempContent;
        }
        
        /// <summary>
        /// The image-only form clears the text and tooltip so nothing left from the previous call
        /// shows through.
        /// </summary>
        public GUIContent getContent( Texture2D image )
        {
            mTempContent.text = null;
            mTempContent.image = image;
            mTempContent.tooltip = null;
            return mTempContent;
        }

        /// <summary>
        /// The title box is 20% of the screen wide, centred horizontally, with its top 10% of the
        /// way down (half the height minus 40%).
        /// </summary>
        public void renderTitle( string text )
        {
            float width = Screen.width * 0.2f;
            float height = Screen.height * 0.1f;
            float centerX = Screen.width * 0.5f;
            float centerY = Screen.height * 0.5f;
            
            GUIStyle styleTitle = new GUIStyle( getLabelStyle( FontSize.Huge, FontStyle.Bold, TextAnchor.UpperCenter, FontType.Title ) );
            GUI.Label( new Rect( centerX - width * 0.5f, centerY - Screen.height * 0.4f, width, height ), text, styleTitle );
        }
        
        /// <summary>
        /// Draws letterbox bars whose height is 10% of the screen times fade, by tinting the white
        /// texture black. Cinematic text and subtext are drawn only when fade is exactly 1, the
        /// title in the top bar and the subtext in the bottom bar. GUI.color is left white.
        /// </summary>
        public void renderBlackBars( float fade, Cinematic cinematic = null )
        {
            GUI.color = Color.black;
            float height = Screen.height * 0.1f * fade;
            GUI.DrawTexture( new Rect( 0, 0, Screen.width, height ), Texture2D.whiteTexture );
            GUI.DrawTexture( new Rect( 0, Screen.height - height, Screen.width, Screen.height ), Texture2D.whiteTexture );
            GUI.color = Color.white;
            
            if ( fade == 1.0f )
            {
                string text = null;
                string subText = null;
                if ( cinematic != null )
                {
                    text = cinematic.getText();
                    subText = cinematic.getSubText();
                }
                
                if ( text != null )
                {
                    GUI.Label( new Rect( 0, 0, Screen.width, Screen.height * 0.1f ), text, getLabelStyle( FontSize.VeryLarge, FontStyle.Bold, TextAnchor.MiddleCenter, FontType.Title ) );
                }
                if ( subText != null )
                {
                    GUI.Label( new Rect( 0, Screen.height * 0.9f, Screen.width, Screen.height * 0.1f ), subText, getLabelStyle( FontSize.Large, FontStyle.BoldAndItalic, TextAnchor.MiddleCenter ) );
                }
            }
        }
        
        /// <summary>
        /// Covers the screen with black at the given alpha, then puts back the GUI.color that was
        /// active before, unlike most methods here, which reset it to white.
        /// </summary>
        public void renderFade( float alpha )
        {
            Color color = GUI.color;
            GUI.color = new Color( 0, 0, 0, alpha );
            GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), Texture2D.whiteTexture );
            GUI.color = color;
        }
        
        /// <summary>
        /// Releases only the chart renderer; the menu and info panel renderers are not touched
        /// here.
        /// </summary>
        public void destroy()
        {
            mChartItemRenderer.destroy();
        }
        
        /// <summary>
        /// Runs while a press-and-hold on a callback label lasts; null whenever no hold is active.
        /// </summary>
        private Stopwatch mLastInvocationTime;
        /// <summary>
        /// Multi-click id of the label the current hold started on, so only that label repeats.
        /// </summary>
        private string mMultClikId;
        /// <summary>
        /// Created on the first renderMenu call.
        /// </summary>
        private GuiMenuRenderer mMenuRenderer;
        /// <summary>
        /// Created on the first renderInfoPanel call.
        /// </summary>
        private GuiInfoPanelRenderer mInfoPanelRenderer;
        /// <summary>
        /// Current repeat period in milliseconds; reset to 250 on each new press and shortened by
        /// tryInvocation.
        /// </summary>
        private int mInvocationPeriodMillis = 250;
        /// <summary>
        /// Seconds a tooltip has been hovered; it rises while a tooltip is hovered and drains at
        /// half speed otherwise.
        /// </summary>
        private float mTooltipTimer;
        private GuiChartItemRenderer mChartItemRenderer = new GuiChartItemRenderer();
        /// <summary>
        /// The single GUIContent that every getContent call fills in and returns.
        /// </summary>
        private GUIContent mTempContent = new GUIContent();
    }
}
