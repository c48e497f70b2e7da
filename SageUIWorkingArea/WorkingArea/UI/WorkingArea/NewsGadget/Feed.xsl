<?xml version="1.0" encoding="utf-8"?>
<!-- News panel: an RSS feed as HTML, one list per channel with its items' titles as links. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/">
    <html>
      <head>
        <style>
body { font-family: Arial; font-size: 8pt; color: #675C53; margin: 4px; }
a { color: #2E6E9E; text-decoration: none; }
@ChannelsStylesheet
        </style>
      </head>
      <body>
        <xsl:for-each select="//channel">
          <b><xsl:value-of select="title" /></b>
          <ul>
            <xsl:for-each select="item">
              <li><a href="{link}" title="{description}"><xsl:value-of select="title" /></a></li>
            </xsl:for-each>
          </ul>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
